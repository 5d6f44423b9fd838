/*
 * A WPF user control that declares its overlay settings as dependency properties, so that
 * bindings, styles or direct assignment can set them. Each property has a default in its
 * registration metadata: dark mask on, empty button text, no command and a collapsed button. The
 * CLR properties only forward to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Vellavel.IxsaLia.Views.CommonControls
{
	/// <summary>
	/// 通用空状态覆盖层
	/// 可覆盖在任意列表/面板之上，提供统一的空状态展示
	/// </summary>
	public partial class LanrinexEmptyOverlay : UserControl
	{
		#region Constructors

		public LanrinexEmptyOverlay()
		{
			// Loads the content defined in the control's markup. Without this call, the control
			// would have no visual tree.
			InitializeComponent();
		}

		#endregion

		#region Dependency Properties

		/// <summary>
		/// 空状态提示文本
		/// </summary>
		public static readonly DependencyProperty EmptyTextProperty =
			DependencyProperty.Register("EmptyText", typeof(string), typeof(LanrinexEmptyOverlay),
				new PropertyMetadata("暂无策略"));

		/// <summary>
		/// 是否使用深色遮罩（默认true）
		/// </summary>
		public static readonly DependencyProperty UseDarkMaskProperty =
			DependencyProperty.Register("UseDarkMask", typeof(bool), typeof(LanrinexEmptyOverlay),
				new PropertyMetadata(true));

		/// <summary>
		/// 操作按钮文本（可选）
		/// </summary>
		public static readonly DependencyProperty ActionButtonTextProperty =
			DependencyProperty.Register("ActionButtonText", typeof(string), typeof(LanrinexEmptyOverlay),
				new PropertyMetadata(string.Empty));

		/// <summary>
		/// 操作按钮命令
		/// </summary>
		public static readonly DependencyProperty ActionButtonCommandProperty =
			DependencyProperty.Register("ActionButtonCommand", typeof(ICommand), typeof(LanrinexEmptyOverlay),
				new PropertyMetadata(null));

		/// <summary>
		/// 操作按钮可见性
		/// </summary>
		public static readonly DependencyProperty ActionButtonVisibilityProperty =
			DependencyProperty.Register("ActionButtonVisibility", typeof(Visibility), typeof(LanrinexEmptyOverlay),
				new PropertyMetadata(Visibility.Collapsed));

		#endregion

		#region Properties

		/// <summary>
		/// 空状态提示文本
		/// </summary>
		public string EmptyText
		{
			// WPF bindings and XAML set EmptyTextProperty through SetValue directly and skip this
			// wrapper. Any logic added to these getters or setters would not run in those cases.
			get { return (string)GetValue(EmptyTextProperty); }
			set { SetValue(EmptyTextProperty, value); }
		}

		/// <summary>
		/// 是否使用深色遮罩
		/// </summary>
		public bool UseDarkMask
		{
			get { return (bool)GetValue(UseDarkMaskProperty); }
			set { SetValue(UseDarkMaskProperty, value); }
		}

		/// <summary>
		/// 操作按钮文本
		/// </summary>
		public string ActionButtonText
		{
			get { return (string)GetValue(ActionButtonTextProperty); }
			set { SetValue(ActionButtonTextProperty, value); }
		}

		/// <summary>
		/// 操作按钮命令
		/// </summary>
		public ICommand ActionButtonCommand
		{
			// Defaults to null, which means no command is attached until a caller sets one.
			get { return (ICommand)GetValue(ActionButtonCommandProperty); }
			set { SetValue(ActionButtonCommandProperty, value); }
		}

		/// <summary>
		/// 操作按钮可见性
		/// </summary>
		public Visibility ActionButtonVisibility
		{
			// Defaults to Collapsed. This class does not derive it from ActionButtonText, so
			// callers must set it to Visible themselves.
			get { return (Visibility)GetValue(ActionButtonVisibilityProperty); }
			set { SetValue(ActionButtonVisibilityProperty, value); }
		}

		#endregion
	}
}
