/*
 * Carries one property's name, value and type as a grid cell, and shows the value's text, or an
 * empty string when the value is null.
 */
using System;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls.BeltevelDataGrid
{
    public class BeltevelCell
    {
        public string PropertyName { get; set; }
        public object PropertyValue { get; set; }
        public Type PropertyType { get; set; }

        public BeltevelCell(string name, object value, Type type)
        {
            PropertyName = name;
            PropertyValue = value;
            PropertyType = type;
        }

        public override string ToString()
        {
            return PropertyValue?.ToString() ?? string.Empty;
        }
    }
}
