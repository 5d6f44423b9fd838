/*
 * Drives a pager for a DataGrid. Setting Total derives the page count from the combo box's page
 * size and writes the summary, and setting PageIndex enables or disables the navigation buttons.
 * Each button sets PageIndex before raising OnPagingCommand, so the host fetches the new page and
 * hands it to ShowPages. Total must be set first, since PageIndex and ShowPages read the page
 * count it computes.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// Paging.xaml 的交互逻辑
    /// </summary>
    public partial class Paging : UserControl
    {
        public Paging()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds a single host callback; when nothing is assigned, the buttons still change
        /// PageIndex but no data is requested.
        /// </summary>
        public Action<PagingEnumCommand> OnPagingCommand;

        private int _total;
        public int Total
        {
            get => _total;
            set
            {
                _total = value;
                // Ceiling division: 45 records at 20 per page give 45 % 20 = 5, so 45 / 20 + 1 = 3
                // pages, while 40 records give exactly 2. A total of zero or less gives 0 pages
                // without reading PageSize.
                if (value > 0)
                {
                    if (value % PageSize == 0)
                    {
                        MaxPage = value / PageSize;
                    }
                    else
                    {
                        MaxPage = (value / PageSize) + 1;
                    }
                }
                else
                {
                    MaxPage = 0;
                }

                TxtRecord.Text = string.Format(",共 {0} 条,{1} 页,当前为 {2} 页", value, MaxPage, PageIndex);
            }
        }

        public int PageSize
        {
            get
            {
                // Needs a selected ComboBoxItem whose content is an integer string; otherwise the
                // cast or the conversion throws.
                return Convert.ToInt32(((ComboBoxItem)CboPageSize.SelectedItem).Content.ToString());
            }
        }

        private int pageIndex = 1;
        public int PageIndex
        {
            get => pageIndex;
            set
            {
                pageIndex = value;
                // Tested first; with a single page, page 1 disables all four.
                if (value == MaxPage)
                {
                    BtnNext.IsEnabled = false;
                    BtnLast.IsEnabled = false;
                    BtnFirst.IsEnabled = value > 1;
                    BtnPrev.IsEnabled = value > 1;
                }
                else if (value == 1 && Total > 1)
                {
                    // This is the first page of a list with several pages; a list with a single
                    // page was already caught above.
                    BtnFirst.IsEnabled = false;
                    BtnPrev.IsEnabled = false;
                    BtnNext.IsEnabled = true;
                    BtnLast.IsEnabled = true;
                }
                else
                {
                    BtnFirst.IsEnabled = true;
                    BtnPrev.IsEnabled = true;
                    BtnNext.IsEnabled = true;
                    BtnLast.IsEnabled = true;
                }
            }
        }

        private int _goPageIndex;
        public int GoPageIndex
        {
            get
            {
                // Parses the jump box text on every read and throws on anything that is not an
                // integer, which is why BtnGo_Click checks it with TryParse first.
                return Convert.ToInt32(TxtPageGo.Text.Trim());
            }
            set
            {
                _goPageIndex = value;
            }
        }

        private static readonly Regex RegNumber = new Regex("^[0-9]+$");
        public static bool IsNumber(string valString)
        {
            return RegNumber.Match(valString).Success;
        }

        private int _maxPage;

        private int MaxPage
        {
            get => _maxPage;
            set => _maxPage = value;
        }

        public void ShowPages(DataGrid grid, IEnumerable data, int page)
        {
            if (data == null)
            {
                return;
            }
            grid.ItemsSource = data;
            // The jump box is writable only when there is more than one page, using the count last
            // derived from Total or from a page-size change.
            if (MaxPage > 1)
            {
                TxtPageGo.IsReadOnly = false;
                BtnGo.IsEnabled = true;
            }
            else
            {
                TxtPageGo.IsReadOnly = true;
                BtnGo.IsEnabled = false;
            }
        }

        private void BtnFirst_Click(object sender, RoutedEventArgs e)
        {
            PageIndex = 1;
            OnPagingCommand?.Invoke(PagingEnumCommand.First);
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            PageIndex--;
            OnPagingCommand?.Invoke(PagingEnumCommand.Prev);
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            PageIndex++;
            OnPagingCommand?.Invoke(PagingEnumCommand.Next);
        }

        private void BtnLast_Click(object sender, RoutedEventArgs e)
        {
            PageIndex = MaxPage;
            OnPagingCommand?.Invoke(PagingEnumCommand.Last);
        }

        private void BtnGo_Click(object sender, RoutedEventArgs e)
        {
            // An empty jump box (at first, or after the last jump) goes nowhere.
            if (!int.TryParse(TxtPageGo.Text.Trim(), out _))
            {
                return;
            }
            // GoPageIndex reads the box again, and the key-up handler has already rewritten
            // out-of-range text, so with 3 pages a typed 9 arrives here as 3.
            PageIndex = GoPageIndex;
            OnPagingCommand?.Invoke(PagingEnumCommand.Go);
            TxtPageGo.Text = "";
        }

        private void OnTxtGoPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }

            if (!int.TryParse(textBox.Text.Trim(), out int goPageIndex))
            {
                return;
            }

            // The value is clamped to MaxPage, then raised to at least 1: with MaxPage 0, a typed
            // 5 becomes 1.
            if (goPageIndex > MaxPage)
            {
                goPageIndex = MaxPage;
                textBox.Text = goPageIndex.ToString();
            }

            if (goPageIndex < 1)
            {
                textBox.Text = "1";
                goPageIndex = 1;
            }

            GoPageIndex = goPageIndex;
        }

        private void OnTxtGoPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Cancels any typed text that is not all digits, so letters and a minus sign never
            // reach the box.
            if (!IsNumber(e.Text))
            {
                e.Handled = true;
            }
        }

        private void CboPageSize_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CboPageSize.Text != "")
            {
                if (Total > 0)
                {
                    // A new page size changes the page count, so the pager returns to page 1 and
                    // raises First for the host to reload.
                    MaxPage = Total % PageSize == 0 ? Total / PageSize : (Total / PageSize) + 1;
                    PageIndex = 1;
                    OnPagingCommand?.Invoke(PagingEnumCommand.First);//从第一页开始显示
                }
                else
                {
                    MaxPage = 0;
                }
            }
        }
    }
}
