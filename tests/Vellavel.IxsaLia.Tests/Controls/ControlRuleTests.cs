/*
 * Exercises two static control helpers: StoryBoardHelperBase.GetTrend and
 * NumericTextBox.IsNumericText. GetTrend is fed delegates that read a text value from a
 * DataRowView and swap a new double into its stored column. The trend test is one sequence, so
 * each call compares against the value the previous call stored.
 */
using System;
using System.Data;
using Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard;
using Vellavel.IxsaLia.Presentation.Controls.Primitives;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Controls
{
    public class ControlRuleTests
    {
        [Fact]
        public void StoryboardTrend_RiseAndFallAgainstTheStoredValue_NoneOnFirstSight()
        {
            var table = new DataTable();
            table.Columns.Add("ContractId", typeof(int));
            table.Columns.Add("UpDown", typeof(string));
            table.Columns.Add("OldUpDown", typeof(double));
            table.Rows.Add(1, "0.5", 0.0);
            var row = table.DefaultView[0];
            Func<DataRowView, string> getValue = r => (string)r["UpDown"];
            Func<DataRowView, double, double> setOldValue = (r, value) =>
            {
                var old = (double)r["OldUpDown"];
                r["OldUpDown"] = value;
                return old;
            };

            // The first call gives 0 even though 0.5 differs from the stored 0.0, so a first
            // reading counts as no trend; 0.5 becomes the stored base.
            Assert.Equal(0, StoryBoardHelperBase.GetTrend(row, getValue, setOldValue));
            row["UpDown"] = "0.8";
            Assert.Equal(1, StoryBoardHelperBase.GetTrend(row, getValue, setOldValue));
            row["UpDown"] = "0.8";
            // The same text again: 0.8 against the stored 0.8 gives 0.
            Assert.Equal(0, StoryBoardHelperBase.GetTrend(row, getValue, setOldValue));
            row["UpDown"] = "-0.2";
            Assert.Equal(-1, StoryBoardHelperBase.GetTrend(row, getValue, setOldValue));
            // Text that does not parse gives 0 and leaves the stored value at -0.2, as the last
            // assertion checks.
            row["UpDown"] = "--";
            Assert.Equal(0, StoryBoardHelperBase.GetTrend(row, getValue, setOldValue));
            Assert.Equal(-0.2, (double)row["OldUpDown"]);
        }

        /// <summary>
        /// An empty string counts as numeric; a second decimal point does not.
        /// </summary>
        [Theory]
        [InlineData("0.5", true)]
        [InlineData("", true)]
        [InlineData("1.2.3", false)]
        public void NumericTextBox_TakesDigitsWithOnePoint(string text, bool accepted)
        {
            Assert.Equal(accepted, NumericTextBox.IsNumericText(text));
        }
    }
}
