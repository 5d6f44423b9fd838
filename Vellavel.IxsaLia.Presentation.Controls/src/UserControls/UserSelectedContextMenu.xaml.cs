/*
 * Context menu whose entries switch between single and batch forms. Assigning MultiParameters, or
 * setting a non-null Parameter, runs UpdateMenuVisibility: a list with more than one item shows
 * the batch entries and hides opItem and groupItem, otherwise the single entries show.
 * batchRemoveItem ends up collapsed on every path.
 */
using Vellavel.IxsaLia.Core.Environment;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using Vellavel.IxsaLia.Presentation.ViewModels.CenterContentViews.OptionalModule;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// UserSelectedContextMenu.xaml 的交互逻辑
    /// </summary>
    public partial class UserSelectedContextMenu
    {
        private const string AddStateString = "AddState";
        private const string RemoveStateString = "RemoveState";

        /// <summary>
        /// Bindable target for the right-clicked contract; a non-null change refreshes item
        /// visibility.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register(nameof(Parameter),
            typeof(IContent), typeof(UserSelectedContextMenu),
            new PropertyMetadata(null, ContractChanged));

        public UserSelectedContextMenu()
        {
            InitializeComponent();
            Loaded += UserSelectedContextMenu_Loaded;
        }

        private async void UserSelectedContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public IContent Parameter
        {
            get => (IContent) GetValue(ParameterProperty);
            set => SetValue(ParameterProperty, value);
        }

        /// <summary>
        /// The callback fires only when a different list instance is assigned; adding or removing
        /// items in the same IList does not refresh the menu.
        /// </summary>
        public static readonly DependencyProperty MultiParametersProperty =
            DependencyProperty.Register(nameof(MultiParameters), typeof(IList),typeof(UserSelectedContextMenu),
                new PropertyMetadata(null, OnMultiParametersChanged));

        public IList MultiParameters
        {
            get => (IList)GetValue(MultiParametersProperty);
            set => SetValue(MultiParametersProperty, value);
        }

        private static void OnMultiParametersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UserSelectedContextMenu menu)
            {
                menu.UpdateMenuVisibility();
                return;
            }
        }

        /// <summary>
        /// A null list, or a Count of 0 or 1, shows opItem and groupItem with every batch item
        /// collapsed; Count 3 collapses the single items and shows batchOpItem and batchGroupItem.
        /// </summary>
        private void UpdateMenuVisibility()
        {
            if (MultiParameters == null)
            {
                opItem.Visibility = Visibility.Visible;
                groupItem.Visibility = Visibility.Visible;
                batchOpItem.Visibility = Visibility.Collapsed;
                batchGroupItem.Visibility = Visibility.Collapsed;
                batchRemoveItem.Visibility = Visibility.Collapsed;
                return;
            }

            var isMulti = MultiParameters.Count > 1;
            opItem.Visibility = isMulti ? Visibility.Collapsed : Visibility.Visible;
            groupItem.Visibility = isMulti ? Visibility.Collapsed : Visibility.Visible;

            batchOpItem.Visibility = isMulti ? Visibility.Visible : Visibility.Collapsed;
            batchGroupItem.Visibility = isMulti ? Visibility.Visible : Visibility.Collapsed;

            batchRemoveItem.Visibility= Visibility.Collapsed;

        }

        /// <summary>
        /// Plain CLR property, so it can be assigned in code but cannot be the target of a XAML
        /// binding.
        /// </summary>
        public DataGrid SourceDataGrid { get; set; }

        private static void ContractChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null contract is ignored, so the menu keeps the layout from the last non-null
            // value.
            if (e.NewValue == null)
            {
                return;
            }

            ((UserSelectedContextMenu) d).OnContractChanged((IContent) e.NewValue);
        }

        /// <summary>
        /// 右键的合约变了：按当前的选择重新决定显示单个还是批量菜单项
        /// </summary>
        private void OnContractChanged(IContent content)
        {
            // Visibility depends only on MultiParameters; a list assigned after this runs triggers
            // another refresh through OnMultiParametersChanged.
            UpdateMenuVisibility();
        }

        private void GroupItem_Click(object sender, RoutedEventArgs e)
        {
            var content = (Parameter as IContent);
        }

        private void BatchGroupItem_Click(object sender, RoutedEventArgs e)
        {
            // Without a list there is nothing to batch over.
            if (this.MultiParameters == null)
            {
                return;
            }

            var count = this.MultiParameters.Count;
        }
    }
}
