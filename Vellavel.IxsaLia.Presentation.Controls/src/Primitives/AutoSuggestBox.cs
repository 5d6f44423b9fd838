/*
 * A text box with a popup suggestion list, built from template parts. Typed text is copied into
 * InputText and opens the list. Choosing an item with the arrow keys, Enter or a mouse click can
 * write the item's display string back into the text box, and it raises SuggestionChosen,
 * TextChanged and QuerySubmitted. OnApplyTemplate must run first, because it fetches the parts and
 * attaches every handler. Four private flags link the handlers: two mark code-driven text writes,
 * one skips the text update for a first item selected by code, and one makes Up on the first item
 * alternate between restoring the typed text and wrapping to the last item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    /// <summary>
    /// 代码输入框组合框
    /// </summary>
    [TemplatePart(Name = ElementSuggestionsPopup, Type = typeof(Popup))]
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementListView, Type = typeof(ListView))]
    public class AutoSuggestBox : ItemsControl
    {
        #region 依赖属性

        /// <summary>
        /// Holds the text the user typed. The text-changed handler writes it only for user input,
        /// so writing a suggestion into the box leaves it unchanged and UndoText can restore it.
        /// Setting it from outside pushes the value into the text box through OnInputTextChanged.
        /// </summary>
        public static readonly DependencyProperty InputTextProperty =
            DependencyProperty.Register(nameof(InputText), typeof(string), typeof(AutoSuggestBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInputTextChanged));

        /// <summary>
        /// Only mirrors the list's selection, set with SetCurrentValue on every selection change.
        /// Nothing in this class copies it back into the list, so setting it does not change the
        /// selection.
        /// </summary>
        public static readonly DependencyProperty SelectedSuggestProperty =
            DependencyProperty.Register(nameof(SelectedSuggest), typeof(object), typeof(AutoSuggestBox), new PropertyMetadata(null));

        /// <summary>
        /// When true, selecting, clicking or submitting an item replaces the text box text with the
        /// item's display string. When false, the text stays as typed and only the events are
        /// raised.
        /// </summary>
        public static readonly DependencyProperty UpdateTextOnSelectProperty =
            DependencyProperty.Register(nameof(UpdateTextOnSelect), typeof(bool), typeof(AutoSuggestBox), new PropertyMetadata(true));

        /// <summary>
        /// Set by the class itself. It becomes true whenever typing leaves non-empty text and false
        /// on Enter, on a click on an item, or when focus leaves for something other than the list.
        /// Up and Down navigation only works while it is true.
        /// </summary>
        public static readonly DependencyProperty IsSuggestionListOpenProperty =
            DependencyProperty.Register(nameof(IsSuggestionListOpen), typeof(bool), typeof(AutoSuggestBox), new PropertyMetadata(false));

        public static readonly DependencyProperty MaxPopupHeightProperty =
            DependencyProperty.Register(nameof(MaxPopupHeight), typeof(double), typeof(AutoSuggestBox), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MaxPopupWidthProperty =
            DependencyProperty.Register(nameof(MaxPopupWidth), typeof(double), typeof(AutoSuggestBox), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty PopupStyleProperty =
            DependencyProperty.Register(nameof(PopupStyle), typeof(Style), typeof(AutoSuggestBox), new PropertyMetadata(null));

        public static readonly DependencyProperty TextBoxStyleProperty =
            DependencyProperty.Register(nameof(TextBoxStyle), typeof(Style), typeof(AutoSuggestBox), new PropertyMetadata(null));

        /// <summary>
        /// A single public property name read by reflection in GetStringFromItem. It takes
        /// precedence over DisplayMemberPath.
        /// </summary>
        public static readonly DependencyProperty DisplaySelectPathProperty =
            DependencyProperty.Register(nameof(DisplaySelectPath), typeof(string), typeof(AutoSuggestBox), new PropertyMetadata(null));

        #endregion



        #region 路由事件

        /// <summary>
        /// Raised after every change to the text box text, carrying a reason that tells typing, an
        /// InputText change and a suggestion write apart.
        /// </summary>
        public static RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(TextChanged), RoutingStrategy.Bubble,
            typeof(EventHandler<AutoSuggestBoxTextChangedArgs>), typeof(AutoSuggestBox));

        /// <summary>
        /// Raised on every selection change in the list, including selection being cleared to null
        /// and the first item being picked by code. A handler that sets Handled stops the text box
        /// text from being replaced.
        /// </summary>
        public static readonly RoutedEvent SuggestionChosenEvent = EventManager.RegisterRoutedEvent(
            nameof(SuggestionChosen), RoutingStrategy.Bubble,
            typeof(EventHandler<AutoSuggestBoxSuggestionChosenEventArgs>), typeof(AutoSuggestBox));

        /// <summary>
        /// Raised by Enter or a list click, and only while an item is selected. It carries the text
        /// box text after the optional replacement.
        /// </summary>
        public static readonly RoutedEvent QuerySubmittedEvent = EventManager.RegisterRoutedEvent(
            nameof(QuerySubmitted), RoutingStrategy.Bubble,
            typeof(EventHandler<AutoSuggestBoxQuerySubmittedEventArgs>), typeof(AutoSuggestBox));

        #endregion



        #region 操作控件名称、私有字段

        /// <summary>
        /// OnApplyTemplate casts these parts directly, so a part of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        protected const string ElementTextBox = "PART_TextBox";

        protected const string ElementSuggestionsPopup = "PART_SuggestionsPopup";

        protected const string ElementListView = "PART_ListView";

        private TextBox _textBox;

        private Popup _popup;

        private ListView _suggestionList;
        /// <summary>
        /// True while OnInputTextChanged writes into the text box, so the text-changed handler
        /// reports ProgrammaticChange and does not copy the text back into InputText.
        /// </summary>
        private bool _isInputTextChanged;
        /// <summary>
        /// True while a suggestion's text is written into the box. The text-changed handler then
        /// reports SuggestionChosen and leaves the list's open state alone.
        /// </summary>
        private bool _isSuggestionSelectItem;
        /// <summary>
        /// Set by UndoText. The next Up on the first item then wraps to the last item instead of
        /// restoring the text again. It is cleared by that wrap or by Down on the first item.
        /// </summary>
        private bool _isUndoInputText;
        /// <summary>
        /// Marks that index 0 was selected by code. The next SuggestionChosen at index 0 then skips
        /// the text update once, so the preselection does not overwrite typed text.
        /// </summary>
        private bool _isDefaultSelected;

        #endregion



        #region 静态构造函数

        static AutoSuggestBox()
        {
            // Makes WPF look up this type's default style, so the template that supplies the parts
            // comes from the theme unless a style is set.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoSuggestBox), new FrameworkPropertyMetadata(typeof(AutoSuggestBox)));
        }

        #endregion



        #region 公共属性

        public string InputText
        {
            get { return (string)GetValue(InputTextProperty); }
            set { SetValue(InputTextProperty, value); }
        }

        public object SelectedSuggest
        {
            get { return GetValue(SelectedSuggestProperty); }
            set { SetValue(SelectedSuggestProperty, value); }
        }

        public bool UpdateTextOnSelect
        {
            get { return (bool)GetValue(UpdateTextOnSelectProperty); }
            set { SetValue(UpdateTextOnSelectProperty, value); }
        }

        public bool IsSuggestionListOpen
        {
            get { return (bool)GetValue(IsSuggestionListOpenProperty); }
            set { SetValue(IsSuggestionListOpenProperty, value); }
        }

        public double MaxPopupHeight
        {
            get { return (double)GetValue(MaxPopupHeightProperty); }
            set { SetValue(MaxPopupHeightProperty, value); }
        }

        public double MaxPopupWidth
        {
            get { return (double)GetValue(MaxPopupWidthProperty); }
            set { SetValue(MaxPopupWidthProperty, value); }
        }

        public Style PopupStyle
        {
            get { return (Style)GetValue(PopupStyleProperty); }
            set { SetValue(PopupStyleProperty, value); }
        }

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        public string DisplaySelectPath
        {
            get { return (string)GetValue(DisplaySelectPathProperty); }
            set { SetValue(DisplaySelectPathProperty, value); }
        }

        /// <summary>
        /// 按回车触发的事件
        /// </summary>
        public event EventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted
        {
            add { AddHandler(QuerySubmittedEvent, value); }
            remove { RemoveHandler(QuerySubmittedEvent, value); }

        }

        public event EventHandler<AutoSuggestBoxTextChangedArgs> TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public event EventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen
        {
            add { AddHandler(SuggestionChosenEvent, value); }
            remove { RemoveHandler(SuggestionChosenEvent, value); }
        }

        #endregion



        #region 公共方法

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _popup = (Popup)GetTemplateChild(ElementSuggestionsPopup);
            _suggestionList = (ListView)GetTemplateChild(ElementListView);
            _textBox = (TextBox)GetTemplateChild(ElementTextBox);

            // This copy happens before the handlers are attached, so it raises no TextChanged and
            // does not open the list.
            if (!string.IsNullOrEmpty(InputText) && _textBox != null)
            {
                _textBox.Text = InputText;
            }

            //绑定事件
            OnApplyElements();
            // Preselects the first suggestion so Enter can submit it without arrow keys. The flag
            // keeps this from replacing what the user typed; with no suggestions nothing is
            // selected, so it is not set.
            _isDefaultSelected = _suggestionList.Items.Count > 0;
            // Handlers are attached by now, so this raises SelectionChanged and SuggestionChosen.
            // With the flag set, the text update is skipped for this item.
            _suggestionList.SelectedIndex = 0;
        }

        /// <summary>
        /// Each handler is removed before it is added, so applying the template again to the same
        /// parts does not attach it twice.
        /// </summary>
        private void OnApplyElements()
        {
            //输入框内容变化
            _textBox.TextChanged -= TextBoxOnTextChanged;
            _textBox.TextChanged += TextBoxOnTextChanged;

            //上下键选择items
            _textBox.PreviewKeyDown -= TextBoxOnPreviewKeyDown;
            _textBox.PreviewKeyDown += TextBoxOnPreviewKeyDown;

            //取消该焦点则关闭suggestionList
            _textBox.LostKeyboardFocus -= TextBoxOnLostKeyboardFocus;
            _textBox.LostKeyboardFocus += TextBoxOnLostKeyboardFocus;

            // Mirrors the selection, raises SuggestionChosen and, when the selection empties,
            // selects the first item again.
            _suggestionList.SelectionChanged -= SuggestionListOnSelectionChanged;
            _suggestionList.SelectionChanged += SuggestionListOnSelectionChanged;

            _suggestionList.MouseLeftButtonUp -= ListOnMouseLeftButtonUp;
            _suggestionList.MouseLeftButtonUp += ListOnMouseLeftButtonUp;
        }

        /// <summary>
        /// Acts on whatever item is selected when the button is released. It writes the text if
        /// UpdateTextOnSelect allows, closes the list and submits the text box text. With nothing
        /// selected it does nothing.
        /// </summary>
        private void ListOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_suggestionList.SelectedItem != null)
            {
                UpdateTextFromItem(_suggestionList.SelectedItem);
                SetCurrentValue(IsSuggestionListOpenProperty, false);
                OnRaiseQuerySubmitted(_textBox.Text);
            }
        }

        /// <summary>
        /// Arrow-key navigation briefly moves keyboard focus to a list item, so focus moving into
        /// the list must not close it.
        /// </summary>
        private void TextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //焦点是在ListView/Item上，不需要关闭下拉框
            if (e.NewFocus is ListView || e.NewFocus is ListViewItem)
                return;

            SetCurrentValue(IsSuggestionListOpenProperty, false);
        }

        /// <summary>
        /// 输入框获取焦点并显示光标
        /// 此方法在该控件被嵌入其他控件时，实现Focus
        /// </summary>
        /// <returns></returns>
        public new bool Focus()
        {
            if (_textBox == null)
                return false;

            return _textBox.Focus();
        }

        /// <summary>
        /// When the selection is cleared, for example after the items change, selecting index 0
        /// re-enters this handler. That second pass raises SuggestionChosen for the first item with
        /// _isDefaultSelected set, so the typed text is kept. With no items the flag stays false.
        /// </summary>
        private void SuggestionListOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCurrentValue(SelectedSuggestProperty, _suggestionList.SelectedItem);
            OnRaiseSuggestionChosen(_suggestionList.SelectedItem);

            if (_suggestionList.SelectedItem == null)
            {
                _isDefaultSelected = _suggestionList.Items.Count > 0;
                _suggestionList.SelectedIndex = 0;
            }

        }

        /// <summary>
        /// Enter is handled whether or not the list is open: it always closes the list and submits
        /// only when an item is selected. Up and Down are ignored while the list is closed.
        /// </summary>
        private void TextBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SetCurrentValue(IsSuggestionListOpenProperty, false);

                if (_suggestionList.SelectedItem != null)
                {
                    var item = _suggestionList.SelectedItem;
                    UpdateTextFromItem(item);
                    OnRaiseQuerySubmitted(_textBox.Text);
                }
                return;
            }

            if (!IsSuggestionListOpen)
                return;

            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // Down with nothing selected selects the first item instead of moving.
                if (_suggestionList.SelectedIndex == -1 && e.Key == Key.Down)
                {
                    _suggestionList.SelectedIndex = 0;
                    _suggestionList.ScrollIntoView(_suggestionList.SelectedItem);
                    return;
                }

                // At the first item, Up alternates between two actions. With items A, B and C, A
                // selected and "ab" typed, the first Up puts "ab" back in the box and keeps A
                // selected. A second Up selects C. Down clears the alternation and then moves on
                // normally.
                if (_suggestionList.SelectedIndex == 0)
                {
                    if (e.Key == Key.Up)
                    {
                        if (_isUndoInputText)
                        {
                            _suggestionList.SelectedIndex = _suggestionList.Items.Count - 1;
                            _suggestionList.ScrollIntoView(_suggestionList.SelectedItem);
                            _isUndoInputText = false;
                            return;
                        }
                        else
                        {
                            UndoText();
                            return;
                        }
                    }
                    else if (e.Key == Key.Down)
                    {
                        _isUndoInputText = false;
                    }
                }

                // If the selected item has no generated container, the key is dropped.
                if (!(_suggestionList.ItemContainerGenerator.ContainerFromItem(_suggestionList.SelectedItem)
                      is DependencyObject item))
                    return;

                // Replays the same key as a PreviewKeyDown sourced at the selected item's
                // container, with focus moved there first, so the list handles it as if it were
                // pressed on that item. Focus then returns to the text box so typing continues.
                var ev = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key)
                {
                    RoutedEvent = Keyboard.PreviewKeyDownEvent,
                    Source = item
                };

                Keyboard.Focus(item as IInputElement);
                InputManager.Current.ProcessInput(ev);
                Focus();
            }
        }

        /// <summary>
        /// 更新TextBox和InputText的Text值
        /// </summary>
        /// <param name="selectItem"></param>
        private void UpdateTextFromItem(object selectItem)
        {
            if (UpdateTextOnSelect)
                UpdateTextBoxTextAfterSelection(selectItem);
        }

        /// <summary>
        /// Forwards to the instance method. A null new value is passed on as null.
        /// </summary>
        private static void OnInputTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as AutoSuggestBox;
            source?.OnInputTextChanged(e.NewValue?.ToString());
        }

        #endregion



        #region 内部方法

        /// <summary>
        /// The flags are checked in order, so a suggestion write counts as SuggestionChosen even
        /// during an InputText change. UndoText sets neither flag, so a restore is reported as
        /// UserInput and can keep the list open.
        /// </summary>
        private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            AutoSuggestionBoxTextChangeReason reason = AutoSuggestionBoxTextChangeReason.UserInput;

            if (_isInputTextChanged)
                reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;

            if (_isSuggestionSelectItem)
                reason = AutoSuggestionBoxTextChangeReason.SuggestionChosen;

            if (reason == AutoSuggestionBoxTextChangeReason.UserInput)
            {
                // This write calls back into OnInputTextChanged. That method finds the box already
                // holding the same non-empty text and leaves it alone.
                InputText = _textBox.Text;
            }

            if (!_isSuggestionSelectItem)
            {
                // The list opens for any non-empty text and closes when the text is emptied.
                // Suggestion writes are excluded, so choosing an item neither reopens nor closes
                // it.
                SetCurrentValue(IsSuggestionListOpenProperty, !string.IsNullOrEmpty(_textBox.Text));
            }

            OnRaiseTextChange(_textBox.Text, reason);
        }

        /// <summary>
        /// Before the template is applied there is no text box; OnApplyTemplate copies InputText
        /// later.
        /// </summary>
        private void OnInputTextChanged(string text)
        {
            if (_textBox == null)
                return;

            _isInputTextChanged = true;

            if (string.IsNullOrEmpty(_textBox.Text) || !_textBox.Text.Equals(text))
            {
                _textBox.Text = text;
            }

            _isInputTextChanged = false;
        }

        private void OnRaiseTextChange(string text, AutoSuggestionBoxTextChangeReason reason)
        {
            var e = new AutoSuggestBoxTextChangedArgs(text, reason, TextChangedEvent, this);
            RaiseEvent(e);
        }

        /// <summary>
        /// The event is raised before the text update, so handlers can set Handled to keep the
        /// current text. A code-made selection of index 0 consumes _isDefaultSelected once and
        /// returns without touching the text.
        /// </summary>
        private void OnRaiseSuggestionChosen(object selectItem)
        {
            var e = new AutoSuggestBoxSuggestionChosenEventArgs(selectItem, SuggestionChosenEvent, this);

            RaiseEvent(e);

            if (UpdateTextOnSelect && e.Handled == false)
            {
                if (_isDefaultSelected && _suggestionList.SelectedIndex == 0)
                {
                    _isDefaultSelected = false;
                    return;
                }
                UpdateTextBoxTextAfterSelection(selectItem);
            }
        }

        /// <summary>
        /// A null item, as when the selection is cleared, changes nothing. SetCurrentValue keeps
        /// any binding on the text box's Text, and the caret is moved to the end of the new text.
        /// </summary>
        private void UpdateTextBoxTextAfterSelection(object selectItem)
        {
            if (selectItem == null)
                return;

            _isSuggestionSelectItem = true;
            _textBox.SetCurrentValue(TextBox.TextProperty, GetStringFromItem(selectItem));
            _textBox.SelectionStart = _textBox.Text?.Length ?? 0;
            _isSuggestionSelectItem = false;
        }

        /// <summary>
        /// 根据指定的DisplaySelectPath获取该属性的值
        /// </summary>
        /// <param name="selectItem"></param>
        /// <returns></returns>
        private object GetStringFromItem(object selectItem)
        {
            if (string.IsNullOrEmpty(DisplaySelectPath) && string.IsNullOrEmpty(DisplayMemberPath))
                return selectItem.ToString();

            object text = null;

            if (!string.IsNullOrEmpty(DisplaySelectPath))
                text = selectItem.GetType().GetProperty(DisplaySelectPath)?.GetValue(selectItem);
            else if (!string.IsNullOrEmpty(DisplayMemberPath))
                text = selectItem.GetType().GetProperty(DisplayMemberPath)?.GetValue(selectItem);

            if (text == null)
                return selectItem.ToString();

            return text.ToString();
        }

        private void OnRaiseQuerySubmitted(string text)
        {
            var e = new AutoSuggestBoxQuerySubmittedEventArgs(text, QuerySubmittedEvent, this);

            RaiseEvent(e);
        }

        /// <summary>
        /// Puts the last typed text back into the box and moves the caret to its end. The set flag
        /// makes the next Up on the first item wrap to the last item.
        /// </summary>
        private void UndoText()
        {
            _isUndoInputText = true;
            _textBox.SetCurrentValue(TextBox.TextProperty, InputText);
            _textBox.SelectionStart = _textBox.Text?.Length ?? 0;
        }

        #endregion
    }



    #region EventArgs

    /// <summary>
    /// Carries the text box text after the change and the reason chosen in TextBoxOnTextChanged.
    /// </summary>
    public sealed class AutoSuggestBoxTextChangedArgs : RoutedEventArgs
    {
        public AutoSuggestBoxTextChangedArgs(string text, AutoSuggestionBoxTextChangeReason reason, RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
            Text = text;
            Reason = reason;
        }

        public string Text { get; }

        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }

    /// <summary>
    /// Carries the text box text at the moment of submission.
    /// </summary>
    public sealed class AutoSuggestBoxQuerySubmittedEventArgs : RoutedEventArgs
    {
        public AutoSuggestBoxQuerySubmittedEventArgs(string queryText, RoutedEvent routedEvent, object sender) : base(routedEvent, sender)
        {
            QueryText = queryText;
        }

        // 查询文本框。
        public string QueryText { get; }
    }

    /// <summary>
    /// Carries the newly selected item, which is null when the selection is cleared.
    /// </summary>
    public sealed class AutoSuggestBoxSuggestionChosenEventArgs : RoutedEventArgs
    {
        public AutoSuggestBoxSuggestionChosenEventArgs(object item, RoutedEvent routedEvent, object sender) : base(routedEvent, sender)
        {
            SelectedItem = item;
        }

        // 用户选择的项目。
        public object SelectedItem { get; }
    }

    #endregion
}
