/*
 * A TabControl subclass whose constructor and layout-updated handler have empty bodies, so it
 * behaves as a plain TabControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class CustomTabControl : TabControl
    {
        #region 构造函数

        public CustomTabControl()        
        {
            
        }

        #endregion


        #region 辅助方法

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
           
        }

        #endregion
    }
}
