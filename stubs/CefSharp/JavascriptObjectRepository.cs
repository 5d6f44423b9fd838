// Stand-in for the CefSharp embedded browser: only what this project calls; nothing is rendered.
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// Keeps the registered objects by name; a name registered again takes the new object. No
    /// script runs, so the objects are only kept.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync, BindingOptions options)
        {
            _objects[name] = objectToBind;
        }

        public void UnRegisterAll()
        {
            _objects.Clear();
        }
    }
}
