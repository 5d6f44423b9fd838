// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.

namespace CefSharp
{
    /// <summary>
    /// The .NET objects a browser's pages can reach from script, by name.
    /// </summary>
    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync, BindingOptions options);

        void UnRegisterAll();
    }
}
