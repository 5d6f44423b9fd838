/*
 * Handles keyboard events for a CefSharp browser. Only raw key-down events are acted on: F5
 * reloads the page, Ctrl+F5 reloads it while ignoring the cache, and F12 opens the developer
 * tools. When the IsF10 flag is set, letter and digit keys are passed to TextInput. Both handler
 * methods return false, so CEF still performs its own handling of every key.
 */
using System;
using CefSharp;
using System.Windows.Controls;
using System.Windows.Forms;
using Keyboard = System.Windows.Input.Keyboard;
using Key = System.Windows.Input.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;

namespace Vellavel.IxsaLia.Presentation.Controls
{
    /// <summary>
    /// WebPageViewer constructs one of these in InitWebViewer and replaces it on every Url change.
    /// That replacement is how a new IsF10 value reaches the handler.
    /// </summary>
    public class CefKeyBoardHandler : IKeyboardHandler
    {
        #region 构造函数

        public CefKeyBoardHandler(bool isF10)
        {
            this.IsF10 = isF10;
        }
        #endregion

        #region 属性成员

        /// <summary>
        /// This is a copy of the viewer's IsF10 value taken at construction. Changing the viewer's
        /// property later does not update it.
        /// </summary>
        public bool IsF10 { get; set; }
        #endregion

        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode,
            CefEventFlags modifiers, bool isSystemKey)
        {


            if (type == KeyType.RawKeyDown)
            {
                // Codes that have no member in Keys are rejected here, before the cast. This
                // ensures switch cases and ToString work only on named keys.
                if (!Enum.IsDefined(typeof(Keys), windowsKeyCode))
                    return false;
                Keys key = (Keys)windowsKeyCode;
                switch (key)
                {
                    case Keys.F5:
                        // The flags are compared with exact equality. If any other flag is set
                        // together with ControlDown, the plain Reload() branch runs.
                        if (modifiers == CefEventFlags.ControlDown)
                            browser.Reload(true);
                        else
                            browser.Reload();
                        break;
                    case Keys.F12:
                        browser.ShowDevTools();
                        break;
                    default:
                        if (IsF10)
                        {
                            // Three ranges reach TextInput: 65–90 for letters A–Z, 48–57 for the
                            // top-row digits, and 96–105 for the numeric keypad.
                            if ((windowsKeyCode >= 65 && windowsKeyCode <= 90)
                                || ((windowsKeyCode >= 48 && windowsKeyCode <= 57) || (windowsKeyCode >= 96 && windowsKeyCode <= 105)))
                            {
                                TextInput(windowsKeyCode, key);
                            }

                        }

                        break;
                }
            }
            return false;
        }

        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode,
            CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }

        void TextInput(int code, Keys k)
        {
            // This reads the WPF keyboard state instead of the CEF modifiers argument. Any held
            // modifier stops further processing.
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;
            string keyStr = "";
            // Digit names are turned into their character. For example, code 55 is Keys.D7, which
            // becomes "7", and code 103 is Keys.NumPad7, which also becomes "7". Letters keep
            // their single-letter name.
            if (code >= 65 && code <= 90)
                keyStr = k.ToString();
            else if (code >= 48 && code <= 57)
                keyStr = k.ToString().Replace("D", "");
            else if (code >= 96 && code <= 105)
                keyStr = k.ToString().Replace("NumPad", "");
            if (string.IsNullOrEmpty(keyStr))
                return;

            {
                if (!(char.IsLetterOrDigit(keyStr[0]) || char.IsSeparator(keyStr[0]) || char.IsPunctuation(keyStr[0])))
                    return;

            }

        }
    }
}
