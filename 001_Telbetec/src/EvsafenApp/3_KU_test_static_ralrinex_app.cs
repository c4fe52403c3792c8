using Telbetec.RalriNex;
using Telbetec.EvsafenApp;

namespace Telbetec.EvsafenApp
{
}
