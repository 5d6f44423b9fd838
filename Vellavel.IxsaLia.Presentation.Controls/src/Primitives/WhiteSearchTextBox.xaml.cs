/*
 * A search box with a popup result list bound to a SearchElfViewModel. PreviewKeyDown first
 * swallows Space and F1–F12. Return runs the current result's GotoCommand and clears the search
 * text. Up, Down, PageUp and PageDown are replayed as key events on the selected ListBoxItem, so
 * the popup list moves its selection while keyboard focus returns to the text box. Releasing the
 * mouse on a selected result also clears the search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Models;
using Vellavel.IxsaLia.Presentation.ViewModels.Views;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// WhiteSearchTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteSearchTextBox : UserControl
    {
        public WhiteSearchTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 确定某一按键是否是非法字符；合法返回false
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static bool SearchBox_OnInvalidKeyHandler(Key key)
        {
            if (Key.Space == key) return true; //屏蔽掉空格
            if (key >= Key.F1 && key <= Key.F12) return true; //屏蔽掉F1-F12
            return false;

        }
        /// <summary>
        /// 模拟下,上键的选中事件； 因为ListBox是在Popup上面的,并且又是在\n
        /// VisualRoot与SearchBox不同的情况进行处理.所以得把LisBox的切换事件,当成%n
        /// 键盘事件传递进来,再让ListBox中被选中的元素获得焦点.
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private void SearchBox_OnOptionKeyHandler(SearchElfViewModel vm, KeyEventArgs e)
        {
            if (null == vm) return;

            if (!e.IsThisKey(Key.Down)
                && !e.IsThisKey(Key.Up)
                && !e.IsThisKey(Key.Next)
                && !e.IsThisKey(Key.Prior)
                && !e.IsThisKey(Key.Return))
                return;

            // Without a current selection no key has any effect, Return included.
            var currentSelected = vm.CurrentSelected;
            if (null == currentSelected) return;

            // Return passes a two-item list, Key then Middle, to the selected result's command,
            // then empties SearchText so the next query starts fresh.
            if (Key.Return.Equals(e.Key))
            {
                currentSelected.GotoCommand.Execute(new List<string>
                {
                    currentSelected.Key,
                    currentSelected.Middle
                });
                vm.SearchText = string.Empty;
                return;
            }


            // When the list itself has keyboard focus, its own navigation already handles the key,
            // so the event is left untouched.
            if (_searchResultList.IsKeyboardFocusWithin)
                return;

            e.Handled = true;//不执行原有事件

            if (!_searchResultList.HasItems) return;


            // Clamps the index into the item range: a SelectedIndex of -1 with 5 items gives 0,
            // and 7 with 5 items gives 4.
            var index = Math.Max(
                Math.Min(
                        _searchResultList.SelectedIndex,
                        _searchResultList.Items.Count - 1), 0);//限制选择范围

            var item = _searchResultList.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (null == item)//判断listBoxItem是否为空; 如果为空则出现了 \n
            {//使界面默认更新一次,保证后面能被立即选中成功
                _searchResultList.UpdateLayout();//当为空时执行更新
                item = _searchResultList.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            }
            //创建新的按键模拟
            var newEventArg =
                new KeyEventArgs(e.KeyboardDevice,
                    e.InputSource,
                    e.Timestamp,
                    e.Key)
                {
                    RoutedEvent = Keyboard.KeyDownEvent,
                    Source = item
                };//模拟按键
            // Focusing the container first lets the ListBox treat the replayed key as navigation
            // from that item. If the container is still null, the key is replayed without moving
            // focus.
            if (null != item)
                Keyboard.Focus(item); //聚焦元素.

            InputManager.Current.ProcessInput(newEventArg);//将模拟的按键传递进去
            Keyboard.Focus(_searchBox);//重新通过聚集将焦点归还给SerachBox

        }


        private void SearchBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The assignment stores the check's result in e.Handled, so Space and F1–F12 never
            // reach the text box, and other keys go on with Handled set to false.
            if (e.Handled = SearchBox_OnInvalidKeyHandler(e.Key)) return;
            if (null == (sender as FrameworkElement)) return;
            SearchBox_OnOptionKeyHandler((sender as FrameworkElement).DataContext as SearchElfViewModel, e);

        }


        /// <summary>
        /// 当左键抬起的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchResultList_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = sender as Selector;
            if (null == selectedItem) return;

            // A negative index means nothing is selected, so the click leaves the search text
            // alone.
            var selectedIndex = selectedItem.SelectedIndex;
            if (0 > selectedIndex) return;

            if (null == (selectedItem.DataContext as SearchElfViewModel)) return;
            (selectedItem.DataContext as SearchElfViewModel).SearchText = string.Empty;
        }

        private void SearchBox_OnFocusChanged(object sender, RoutedEventArgs e)
        {
        }

        private void SearchBox_OnKeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
