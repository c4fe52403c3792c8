using Telbetec.RalriNex;
using Telbetec.ConUtils;

namespace Telbetec.EvsafenApp
{
}
