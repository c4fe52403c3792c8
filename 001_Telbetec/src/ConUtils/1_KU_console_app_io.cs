namespace Telbetec.ConUtils
{
}
namespace Telbetec.EvsafenApp
{
	
}
