// A stand-in for the SimpleJSON library: Global.cs and UnitUI.cs import its namespace and call
// nothing of it, so the namespace is all that is here.
namespace SimpleJSON
{
	internal abstract class JSONNode
	{
	}
}
