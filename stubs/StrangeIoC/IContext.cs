// Stand-in for StrangeIoC (strange.extensions.context.api): src/ imports the namespace and calls nothing in
// it, so the stand-in only declares the namespace, through the library's context interface.
namespace strange.extensions.context.api
{
	public interface IContext
	{
	}
}
