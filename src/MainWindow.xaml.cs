/*
 * An on-screen ruler window that keeps the active ruler configuration in a dependency property and
 * mirrors its orientation, scale unit and scale display into three scale visuals. It can cut a
 * see-through hole out of the window with a Win32 region. Configurations are stored as XML in
 * per-user isolated storage. The last one is read before the XAML is built and written back on
 * close, and named ones are listed, loaded, saved and deleted through menus. A window-procedure
 * hook turns a thin band along the edges into resize areas. Arrow and Home keys, from the window
 * or from a global hook while Scroll Lock is on, nudge the window by configured steps or move it
 * to a stored home.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Bradavex.Welrodor.Ruler.Interop;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>Interaction logic for MainWindow.xaml</summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Width in pixels, measured inward from each edge, within which WM_NCHITTEST reports a
		/// resize edge or corner instead of the client area.
		/// </summary>
		private const int ResizeMargin = 5;
		/// <summary>
		/// File in the user's isolated store that holds the configuration written on close and read
		/// at startup.
		/// </summary>
		private const string LastConfigurationPath = "LastConfiguration.xml";
		/// <summary>
		/// Turns strings such as "1cm" into device-independent units. For example, "1cm" becomes 96
		/// / 2.54 ≈ 37.8 and "1in" becomes 96.
		/// </summary>
		private static readonly LengthConverter LengthConverter = new LengthConverter();
		/// <summary>
		/// The coercion callback PresetOrientation runs before the changed callback, so the
		/// window's Orientation is copied from a new configuration before that configuration's size
		/// is applied.
		/// </summary>
		public static readonly DependencyProperty ActiveConfigurationProperty = DependencyProperty.Register("ActiveConfiguration", typeof(ConfigurationViewModel), typeof(MainWindow), new PropertyMetadata(null, OnActiveConfigurationPropertyChanged, PresetOrientation));
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(MainWindow), new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));
		public static readonly DependencyProperty ScaleUnitProperty = DependencyProperty.Register("ScaleUnit", typeof(ScaleUnit), typeof(MainWindow), new PropertyMetadata(ScaleUnit.Pixel, OnScaleUnitPropertyChanged));
		public static readonly DependencyProperty ScaleDisplayProperty = DependencyProperty.Register("ScaleDisplay", typeof(ScaleDisplay), typeof(MainWindow), new PropertyMetadata(ScaleDisplay.Both, OnScaleDisplayPropertyChanged));
		public static readonly DependencyProperty IsDockedProperty = DependencyProperty.Register("IsDocked", typeof(bool), typeof(MainWindow), new PropertyMetadata(false, OnIsDockedPropertyChanged));
		/// <summary>
		/// Stays null when the store cannot be opened; the saving, listing and closing paths check
		/// for this.
		/// </summary>
		private IsolatedStorageFile _configurationStorage;
		/// <summary>
		/// Cursor position in screen pixels when a drag move starts.
		/// </summary>
		private User32.Point _moveStartPoint;
		/// <summary>
		/// Set by MoveWindowStart and cleared when WM_EXITSIZEMOVE arrives.
		/// </summary>
		private Boolean _moving;
		/// <summary>
		/// Window size recorded at the start of a drag, but only while the window is not docked.
		/// </summary>
		private double _undockedWidth, _undockedHeight;
		/// <summary>
		/// Name of the saved configuration last loaded or saved. It is null after loading defaults,
		/// and it decides whether the Save menu item is shown.
		/// </summary>
		private string _configurationName;

		public ConfigurationViewModel ActiveConfiguration
		{
			get { return (ConfigurationViewModel) GetValue(ActiveConfigurationProperty); }
			set { SetValue(ActiveConfigurationProperty, value); }
		}

		public Orientation Orientation
		{
			get { return (Orientation) GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public ScaleUnit ScaleUnit
		{
			get { return (ScaleUnit) GetValue(ScaleUnitProperty); }
			set { SetValue(ScaleUnitProperty, value); }
		}

		public ScaleDisplay ScaleDisplay
		{
			get { return (ScaleDisplay) GetValue(ScaleDisplayProperty); }
			set { SetValue(ScaleDisplayProperty, value); }
		}

		public bool IsDocked
		{
			get { return (bool) GetValue(IsDockedProperty); }
			set { SetValue(IsDockedProperty, value); }
		}

		/// <summary>
		/// Moves the PropertyChanged subscription from the old view model to the new one, so only
		/// the active configuration drives the window, then sizes the window from the model's
		/// stored WindowSize.
		/// </summary>
		private static void OnActiveConfigurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var sender = (MainWindow) d;
			var oldConf = (ConfigurationViewModel) e.OldValue;
			var newConf = (ConfigurationViewModel) e.NewValue;
			if (oldConf != null)
				oldConf.PropertyChanged -= sender.OnActiveConfigurationPropertyChanged;
			if (newConf != null)
			{
				newConf.PropertyChanged += sender.OnActiveConfigurationPropertyChanged;
				var size = newConf.Model.WindowSize;
				sender.Width = size.Width;
				sender.Height = size.Height;
				// The new configuration may show or hide the hole, so the window region follows it.
				if (sender.IsLoaded)
					sender.InvalidateRegion(sender.Hole, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Turns the window by 90° about its center. For example, a 400×40 window at (100,100)
		/// becomes 40×400 at x = 100 − (40 − 400) / 2 = 280 and y = 100 − (400 − 40) / 2 = −80,
		/// keeping the center at (300,120).
		/// </summary>
		private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var sender = (MainWindow) d;
			// During the constructor, LoadConfiguration sets Orientation through coercion before
			// any window handle exists, so nothing is rotated then.
			if (!sender.IsInitialized)
				return;
			var isDocked = sender.IsDocked;
			var vertical = (Orientation) e.NewValue == Orientation.Vertical;
			var interopHelper = new WindowInteropHelper(sender);
			// The window rectangle is swapped unless the window is docked and also has an owner
			// window.
			if (!isDocked || interopHelper.Owner == IntPtr.Zero)
			{
				User32.Rect oldRect;
				User32.GetWindowRect(interopHelper.Handle, out oldRect);
				var x = oldRect.Left - (oldRect.Height - oldRect.Width) / 2;
				var y = oldRect.Top - (oldRect.Width - oldRect.Height) / 2;
				var width = oldRect.Height;
				var height = oldRect.Width;
				User32.SetWindowPos(interopHelper.Handle, IntPtr.Zero, x, y, width, height, SetWindowPosFlags.NoZOrder | SetWindowPosFlags.NoActivate | SetWindowPosFlags.NoCopyBits | SetWindowPosFlags.NoOwnerZOrder | SetWindowPosFlags.NoSendChanging);
			}
			// The hole's width and height are swapped so the hole turns with the window.
			var holeSize = sender.ActiveConfiguration.HoleSize;
			sender.ActiveConfiguration.HoleSize = new Size(holeSize.Height, holeSize.Width);
			sender.ActiveConfiguration.IsVertical = vertical;
			// The unit callback is re-run with the unchanged unit because setting the property to
			// an equal value raises no change, yet the outer scale's separator depends on
			// orientation.
			OnScaleUnitPropertyChanged(d, new DependencyPropertyChangedEventArgs(ScaleUnitProperty, sender.ScaleUnit, sender.ScaleUnit));
		}

		/// <summary>
		/// Applies the unit to all three scale visuals and stores it in the model. The outer scale
		/// puts number and unit on two lines when vertical, while the inner horizontal scale always
		/// uses a space and the inner vertical scale always uses a line break.
		/// </summary>
		private static void OnScaleUnitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var sender = (MainWindow) d;
			var unit = (ScaleUnit) e.NewValue;
			var vertical = sender.Orientation == Orientation.Vertical;
			var scaleUnitSeperator = vertical ? Environment.NewLine : " ";
			ApplyScaleUnit(sender.Scale, unit, scaleUnitSeperator);
			ApplyScaleUnit(sender.InnerScaleH, unit, " ");
			ApplyScaleUnit(sender.InnerScaleV, unit, Environment.NewLine);
			sender.ActiveConfiguration.Model.ScaleUnit = unit;
		}

		/// <summary>
		/// ScaleDisplay is a flag set: Outer controls the outer scale and Inner controls both inner
		/// scales. The null checks cover the call made from LoadConfiguration inside the
		/// constructor, before InitializeComponent has created the named elements.
		/// </summary>
		private static void OnScaleDisplayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var sender = (MainWindow) d;
			var display = (ScaleDisplay) e.NewValue;
			if (sender.Scale != null)
			{
				if (display.HasFlag(ScaleDisplay.Outer))
					sender.Scale.Visibility = Visibility.Visible;
				else
					sender.Scale.Visibility = Visibility.Collapsed;
			}
			if (sender.InnerScaleH != null && sender.InnerScaleV != null)
			{
				if (display.HasFlag(ScaleDisplay.Inner))
				{
					sender.InnerScaleH.Visibility = Visibility.Visible;
					sender.InnerScaleV.Visibility = Visibility.Visible;
				}
				else
				{
					sender.InnerScaleH.Visibility = Visibility.Collapsed;
					sender.InnerScaleV.Visibility = Visibility.Collapsed;
				}
			}
			sender.ActiveConfiguration.Model.ScaleDisplay = display;
			// The inner scales are kept out of the see-through part of the hole.
			if (sender.IsLoaded)
				sender.InvalidateRegion(sender.Hole, EventArgs.Empty);
		}

		/// <summary>
		/// When docked, one pattern of four flags is used for horizontal and its mirror for
		/// vertical; undocking clears all four.
		/// </summary>
		private static void OnIsDockedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var sender = (MainWindow) d;
			var isDocked = (bool) e.NewValue;
			var vertical = sender.Orientation == Orientation.Vertical;
			if (isDocked)
				WindowConstraints.Set(sender, vertical, !vertical, !vertical, vertical);
			else
				WindowConstraints.Set(sender, false, false, false, false);
		}

		/// <summary>
		/// MajorLength and MinorLength are tick spacings in device-independent units. For example,
		/// 1in is 96 with a minor tick of 9.6, 100pt is about 133.3, and 100px is 100. UnitFactor
		/// is 1 for cm and in, whose major tick is one unit, and 100 for pt and px, whose major
		/// tick is 100 units.
		/// </summary>
		private static void ApplyScaleUnit(ScaleVisual scale, ScaleUnit unit, string unitSeparator)
		{
			// The scale is null when this is called before InitializeComponent has created it.
			if (scale == null)
				return;
			switch (unit)
			{
				case ScaleUnit.Centimeter:
					scale.UnitFormat = "{0:N0}" + unitSeparator + "cm";
					scale.UnitFactor = 1.0;
					scale.MajorLength = (double) LengthConverter.ConvertFromInvariantString("1cm");
					scale.MinorLength = (double) LengthConverter.ConvertFromInvariantString("0.2cm");
					break;
				case ScaleUnit.Inch:
					scale.UnitFormat = "{0:N0}" + unitSeparator + "in";
					scale.UnitFactor = 1.0;
					scale.MajorLength = (double) LengthConverter.ConvertFromInvariantString("1in");
					scale.MinorLength = (double) LengthConverter.ConvertFromInvariantString("0.1in");
					break;
				case ScaleUnit.Point:
					scale.UnitFormat = "{0:N0}" + unitSeparator + "pt";
					scale.UnitFactor = 100.0;
					scale.MajorLength = (double) LengthConverter.ConvertFromInvariantString("100pt");
					scale.MinorLength = (double) LengthConverter.ConvertFromInvariantString("10pt");
					break;
				case ScaleUnit.Pixel:
					scale.UnitFormat = "{0:N0}" + unitSeparator + "px";
					scale.UnitFactor = 100.0;
					scale.MajorLength = (double) LengthConverter.ConvertFromInvariantString("100px");
					scale.MinorLength = (double) LengthConverter.ConvertFromInvariantString("10px");
					break;
			}
		}

		/// <summary>
		/// Used only for its side effect: it copies the configuration's orientation to the window,
		/// then returns the value unchanged.
		/// </summary>
		private static object PresetOrientation(DependencyObject d, object baseValue)
		{
			if (baseValue != null)
			{
				var sender = (MainWindow) d;
				sender.Orientation = ((ConfigurationViewModel) baseValue).Orientation;
			}
			return baseValue;
		}

		/// <summary>
		/// Handles the active view model's PropertyChanged. Setting Orientation fires the rotation
		/// callback only when the value actually differs; HasHole redraws the window region.
		/// </summary>
		private void OnActiveConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Orientation")
				Orientation = ActiveConfiguration.Orientation;
			else if (e.PropertyName == "HasHole")
				InvalidateRegion(Hole, EventArgs.Empty);
		}

		/// <summary>
		/// The configuration is loaded first so ActiveConfiguration exists when XAML bindings and
		/// callbacks run. The two scale callbacks are then called by hand, because earlier calls
		/// found the scales null and an unchanged value raises no change.
		/// </summary>
		public MainWindow()
		{
			InitializeConfiguration();
			InitializeComponent();
			OnScaleDisplayPropertyChanged(this, new DependencyPropertyChangedEventArgs(ScaleDisplayProperty, null, ScaleDisplay));
			OnScaleUnitPropertyChanged(this, new DependencyPropertyChangedEventArgs(ScaleUnitProperty, null, ScaleUnit));
		}

		/// <summary>
		/// Starts from a clone of the defaults, so Configuration.Default itself is never changed.
		/// Any storage or XML failure is swallowed and leaves the defaults in place.
		/// </summary>
		private void InitializeConfiguration()
		{
			var conf = Configuration.Default.Clone();
			try
			{
				_configurationStorage = IsolatedStorageFile.GetUserStoreForAssembly();
				if (_configurationStorage.FileExists(LastConfigurationPath))
				{
					using (var stream = _configurationStorage.OpenFile(LastConfigurationPath, FileMode.Open))
					{
						conf = Configuration.FromXElement(XElement.Load(stream));
					}
				}
			}
			catch {}
			LoadConfiguration(conf);
		}

		/// <summary>
		/// The window handle first exists here, so the message hook is added here. Both the
		/// window's own KeyDown and the global keyboard hook feed OnKeyDown.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
			source.AddHook(WndProc);
			KeyboardHook.KeyDown += OnGlobalKeyDown;
			KeyDown += (sender, args) => args.Handled = OnKeyDown(args.Key);
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == 562) // WM_EXITSIZEMOVE
				_moving = false;
			else if (msg == 132) // WM_NCHITTEST
			{
				// lParam packs the screen point as two signed 16-bit values, and the casts through
				// short keep negative coordinates. For example, 0x0064FFF6 gives x = −10 and y =
				// 100.
				var point = unchecked((int) lParam.ToInt64());
				int x = (short) point;
				int y = (short) (point >> 16);
				User32.Rect windowRect;
				User32.GetWindowRect(hwnd, out windowRect);
				User32.Rect clientRect;
				User32.GetClientRect(hwnd, out clientRect);
				// GetClientRect reports Left and Top as zero, so this makes the point relative to
				// the window's top-left corner.
				x -= (windowRect.Left - clientRect.Left);
				y -= (windowRect.Top - clientRect.Top);
				// The left and right bands are tested before top and bottom, so corners win. For
				// example, in a 400×40 client, (2,1) is TopLeft and (200,38) is Bottom because 38
				// > 35. Points in the middle return zero with handled unset, so WPF does its
				// normal hit test.
				if (x < ResizeMargin)
				{
					handled = true;
					if (y < ResizeMargin)
						return HitTestResults.TopLeft;
					if (y > clientRect.Height - ResizeMargin)
						return HitTestResults.BottomLeft;
					return HitTestResults.Left;
				}
				if (x > clientRect.Width - ResizeMargin)
				{
					handled = true;
					if (y < ResizeMargin)
						return HitTestResults.TopRight;
					if (y > clientRect.Height - ResizeMargin)
						return HitTestResults.BottomRight;
					return HitTestResults.Right;
				}
				if (y < ResizeMargin)
				{
					handled = true;
					return HitTestResults.Top;
				}
				if (y > clientRect.Height - ResizeMargin)
				{
					handled = true;
					return HitTestResults.Bottom;
				}
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// A drag starts only when the press lands directly on the element that handles the event,
		/// not on a child, and only with the left button. DragMove returns after the button is
		/// released.
		/// </summary>
		private void MoveWindowStart(object sender, MouseButtonEventArgs e)
		{
			if (sender == e.Source && e.LeftButton == MouseButtonState.Pressed)
			{
				_moving = true;
				User32.GetCursorPos(out _moveStartPoint);
				if (!IsDocked)
				{
					_undockedWidth = ActualWidth;
					_undockedHeight = ActualHeight;
				}
				DragMove();
				e.Handled = true;
			}
		}

		/// <summary>
		/// With a hole, the window is clipped to a region. Without one, a zero region removes
		/// clipping. Redraw is requested only while the window is visible.
		/// </summary>
		private void InvalidateRegion(object sender, EventArgs e)
		{
			var source = new WindowInteropHelper(this).Handle;
			if (ActiveConfiguration.HasHole)
			{
				var inner = ScaleDisplay.HasFlag(ScaleDisplay.Inner);
				// The hole's top-left corner is inset by the inner scales' width and height when
				// they are shown, and otherwise by the stroke thickness.
				var start = HoleGrid.PointToScreen(new System.Windows.Point(HoleColumn.Offset + (inner ? InnerScaleV.Width : Hole.StrokeThickness), HoleRow.Offset + (inner ? InnerScaleH.Height : Hole.StrokeThickness)));
				var end = HoleGrid.PointToScreen(new System.Windows.Point(HoleColumn.Offset + HoleColumn.ActualWidth - Hole.StrokeThickness, HoleRow.Offset + HoleRow.ActualHeight - Hole.StrokeThickness));
				User32.Rect rect;
				if (!User32.GetWindowRect(source, out rect))
					return;
				// The window region is the whole window minus the hole's inner rectangle, which is
				// inset by the stroke thickness so the border stays drawn, and at the top and left
				// by the inner scales while they are shown, so they stay drawn too. The hole's coordinates
				// are converted from screen space to window space.
				var winRegion = Gdi32.CreateRectRgn(0, 0, rect.Width, rect.Height);
				// For example, with the window at (100,100) and the hole spanning screen points
				// (120,110) to (300,130), the cut-out box is (20,10) to (200,30).
				var boxRegion = Gdi32.CreateRectRgn((int) start.X - rect.Left, (int) start.Y - rect.Top, (int) end.X - rect.Left, (int) end.Y - rect.Top);
				Gdi32.CombineRgn(winRegion, winRegion, boxRegion, CombineMode.Difference);
				// Only the temporary box region is deleted here; once SetWindowRgn succeeds, the
				// system owns winRegion.
				Gdi32.DeleteObject(boxRegion);
				User32.SetWindowRgn(source, winRegion, IsVisible);
			}
			else
			{
				User32.SetWindowRgn(source, IntPtr.Zero, IsVisible);
			}
		}

		/// <summary>
		/// The corner thumbs combine the two matching edge handlers.
		/// </summary>
		private void OnHoleDragTopLeftDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			OnHoleDragTopDelta(sender, e);
			OnHoleDragLeftDelta(sender, e);
		}

		private void OnHoleDragTopRightDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			OnHoleDragTopDelta(sender, e);
			OnHoleDragRightDelta(sender, e);
		}

		private void OnHoleDragBottomLeftDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			OnHoleDragBottomDelta(sender, e);
			OnHoleDragLeftDelta(sender, e);
		}

		private void OnHoleDragBottomRightDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			OnHoleDragBottomDelta(sender, e);
			OnHoleDragRightDelta(sender, e);
		}

		/// <summary>
		/// Dragging the top edge up gives a negative change and makes the hole taller. For example,
		/// a 50-high row with a change of −10 gives a HoleHeight of 60.
		/// </summary>
		private void OnHoleDragTopDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			ActiveConfiguration.HoleHeight = HoleRow.ActualHeight - e.VerticalChange;
		}

		private void OnHoleDragLeftDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			ActiveConfiguration.HoleWidth = HoleColumn.ActualWidth - e.HorizontalChange;
		}

		/// <summary>
		/// Dragging the right edge to the right gives a positive change and makes the hole wider.
		/// </summary>
		private void OnHoleDragRightDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			ActiveConfiguration.HoleWidth = HoleColumn.ActualWidth + e.HorizontalChange;
		}

		private void OnHoleDragBottomDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			ActiveConfiguration.HoleHeight = HoleRow.ActualHeight + e.VerticalChange;
		}

		/// <summary>
		/// Does nothing on null. When the new configuration's orientation differs from the
		/// window's, the old size is swapped, so the centering below compares sizes in the same
		/// orientation.
		/// </summary>
		private void LoadConfiguration(Configuration config)
		{
			if (config == null)
				return;
			// Remember state of window after switching to another configuration
			var oldSize = this.Orientation == config.Orientation ?
				new Size(this.ActualWidth, this.ActualHeight) : new Size(this.ActualHeight, this.ActualWidth);
			// Create active config
			ActiveConfiguration = ConfigurationViewModel.CreateFor(config);
			// Restore window position only if window has stored home.
			if (ActiveConfiguration.HasWindowHome)
			{
				Top = ActiveConfiguration.WindowHomeTop;
				Left = ActiveConfiguration.WindowHomeLeft;
				WindowStartupLocation = WindowStartupLocation.Manual;
			}
			else
			{
				// Without a stored home, the window keeps its center. For example, going from 400
				// wide to 300 wide adds 50 to Left.
				Top += (oldSize.Height - ActualHeight) / 2;
				Left += (oldSize.Width - ActualWidth) / 2;
			}
			// These are set last, so their callbacks write the values into the new model.
			this.ScaleDisplay = config.ScaleDisplay;
			this.ScaleUnit = config.ScaleUnit;
		}

		/// <summary>
		/// The dialog edits the active view model in place. The model is cloned first so that a
		/// cancel can rebuild the view model from the clone, which also restores the window size
		/// through the changed callback.
		/// </summary>
		private void OnConfigurationClick(object sender, RoutedEventArgs e)
		{
			var confWin = new ConfigurationWindow {
				Owner = this
			};
			var oldConfig = ActiveConfiguration.Model.Clone();
			var result = confWin.ShowDialog(ActiveConfiguration);
			if (result != true)
				ActiveConfiguration = ConfigurationViewModel.CreateFor(oldConfig);
		}

		private void OnConfigurationDefaultClick(object sender, RoutedEventArgs e)
		{
			// A clone is loaded so the shared defaults are not edited through the view model. The
			// name is then cleared, which hides the Save item.
			LoadConfiguration(Configuration.Default.Clone());
			_configurationName = null;
		}

		/// <summary>
		/// Overwrites the file named after _configurationName without asking. The item that calls
		/// this is shown only when that name is not empty.
		/// </summary>
		private void OnConfigurationSaveClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_configurationStorage == null)
					throw new InvalidOperationException("Úložiště pro pravítka není k dispozici.");
				if (!_configurationStorage.DirectoryExists("Configurations"))
					_configurationStorage.CreateDirectory("Configurations");
				using (var stream = _configurationStorage.CreateFile("Configurations/" + this._configurationName + ".xml"))
				{
					ActiveConfiguration.Model.ToXElement().Save(stream);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK,
					MessageBoxImage.Error, MessageBoxResult.OK);
			}
		}

		/// <summary>
		/// Answering No to the overwrite question reopens the name box. Cancel or closing the
		/// question leaves the method. The name is stored only after a successful write, and both
		/// success and an error end the loop.
		/// </summary>
		private void OnConfigurationSaveAsClick(object sender, RoutedEventArgs e)
		{
			while (true)
			{
				var win = new NameBox {
					Owner = this,
					ConfigurationName = { Text = _configurationName }
				};
				var result = win.ShowDialog();
				if (result != true)
					break;
				try
				{
					if (_configurationStorage == null)
						throw new InvalidOperationException("Úložiště pro pravítka není k dispozici.");
					if (!_configurationStorage.DirectoryExists("Configurations"))
						_configurationStorage.CreateDirectory("Configurations");
					var path = "Configurations/" + win.ConfigurationName.Text + ".xml";
					if (_configurationStorage.FileExists(path))
					{
						switch (MessageBox.Show(this, "Přepsat existující nastavení pravítka?",
							Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No))
						{
							case MessageBoxResult.Yes:
								break;
							case MessageBoxResult.No:
								continue;
							default:
								return;
						}
					}
					using (var stream = _configurationStorage.CreateFile(path))
					{
						ActiveConfiguration.Model.ToXElement().Save(stream);
					}
					_configurationName = win.ConfigurationName.Text;
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK,
						MessageBoxImage.Error, MessageBoxResult.OK);
				}
				break;
			}
		}

		/// <summary>
		/// Rebuilds the list each time the menu opens. Each file is inserted at index 1, which
		/// pushes the earlier ones down, so the entries appear in reverse order of GetFileNames.
		/// The current configuration is shown in bold, and errors are ignored.
		/// </summary>
		private void OnConfigurationListOpened(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			if (menu != null && this._configurationStorage != null)
			{
				try
				{
					if (!string.IsNullOrEmpty(this._configurationName))
					{
						this.ConfigurationSave.Header = string.Format("Uložit změny do pravítka '{0}'", this._configurationName);
						this.ConfigurationSave.Visibility = Visibility.Visible;
					}
					else
						this.ConfigurationSave.Visibility = Visibility.Collapsed;
					if (this._configurationStorage.DirectoryExists("Configurations"))
					{
						var files = this._configurationStorage.GetFileNames("Configurations/*");
						foreach (var file in files)
						{
							string configurationName = Path.GetFileNameWithoutExtension(file);
							var item = new MenuItem();
							item.Header = configurationName;
							item.Click += OnConfigurationListClick;
							if (configurationName == _configurationName)
								item.FontWeight = FontWeights.Bold;
							menu.Items.Insert(1, item);
						}
					}
				}
				catch
				{
					// ignored
				}
			}
		}

		/// <summary>
		/// Removes the inserted entries by taking MenuItems from index 1 until the entry there is
		/// not a MenuItem, unhooking each click handler as it goes.
		/// </summary>
		private void OnConfigurationListClosed(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			if (menu != null)
			{
				while (menu.Items[1] is MenuItem)
				{
					((MenuItem) menu.Items[1]).Click -= OnConfigurationListClick;
					menu.Items.RemoveAt(1);
				}
			}
		}

		/// <summary>
		/// Shift-click deletes the file after confirmation, and a plain click loads it. The header
		/// is the file name without extension, so it maps back to the path.
		/// </summary>
		private void OnConfigurationListClick(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			if (menu != null && this._configurationStorage != null)
			{
				try
				{
					if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
					{
						if (MessageBox.Show(this, "Smazat uložené pravítko?",
							Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
							_configurationStorage.DeleteFile("Configurations/" + menu.Header + ".xml");
					}
					else
					{
						// The name is set before loading, so the Save item refers to this
						// configuration even if the load fails.
						_configurationName = (string) menu.Header;
						Configuration config = null;
						using (var stream = _configurationStorage.OpenFile("Configurations/" + _configurationName + ".xml", FileMode.Open))
						{
							config = Configuration.FromXElement(XElement.Load(stream));
						}
						LoadConfiguration(config);
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK,
						MessageBoxImage.Error, MessageBoxResult.OK);
				}
			}
		}

		private void OnHomeSaveClicked(object sender, EventArgs e)
		{
			ActiveConfiguration.WindowHomeLeft = this.Left;
			ActiveConfiguration.WindowHomeTop = this.Top;
		}

		private void OnHomeUseClicked(object sender, EventArgs e)
		{
			this.Top = ActiveConfiguration.WindowHomeTop;
			this.Left = ActiveConfiguration.WindowHomeLeft;
		}

		private void OnHomeClearClicked(object sender, EventArgs e)
		{
			ActiveConfiguration.HasWindowHome = false;
		}

		/// <summary>
		/// Runs on every key from the global hook. It acts only on arrows and Home while Scroll
		/// Lock is toggled and App.LastActiveProcessNumber, which OnActivated sets, equals this
		/// process's id.
		/// </summary>
		private void OnGlobalKeyDown(object sender, KeyboardHook.KeyHookEventArgs e)
		{
			// There is no event for other process key's...
			if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Home)
			{
				if (Keyboard.GetKeyStates(Key.Scroll).HasFlag(KeyStates.Toggled) && Process.GetCurrentProcess().Id == App.LastActiveProcessNumber)
				{
					e.Handled = OnKeyDown(e.Key);
				}
			}
		}

		/// <summary>
		/// Returns true when the key was used, which marks the event handled. F1 arrives only
		/// through the window's own KeyDown, because the global filter passes only arrows and Home.
		/// </summary>
		private bool OnKeyDown(Key key)
		{
			if (key == Key.Down)
			{
				this.Top += GetOffsetVector().Y;
				return true;
			}
			if (key == Key.Up)
			{
				this.Top -= GetOffsetVector().Y;
				return true;
			}
			if (key == Key.Right)
			{
				this.Left += GetOffsetVector().X;
				return true;
			}
			if (key == Key.Left)
			{
				this.Left -= GetOffsetVector().X;
				return true;
			}
			if (key == Key.Home)
			{
				// Ctrl+Home stores the current position as home, and plain Home moves the window
				// there.
				if (Keyboard.PrimaryDevice.Modifiers.HasFlag(ModifierKeys.Control))
					OnHomeSaveClicked(null, EventArgs.Empty);
				else
					OnHomeUseClicked(null, EventArgs.Empty);
				return true;
			}
			if (key == Key.F1)
			{
				OnHelpClick(null, EventArgs.Empty);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Holding Ctrl picks LargeStep instead of SmallStep. When vertical, the components are
		/// swapped so the steps follow the turned ruler. For example, a step of (1,10) becomes
		/// (10,1), so Down moves the window by 1.
		/// </summary>
		private Vector GetOffsetVector()
		{
			var offset = ActiveConfiguration.Model.SmallStep;
			if (Keyboard.PrimaryDevice.Modifiers.HasFlag(ModifierKeys.Control))
				offset = ActiveConfiguration.Model.LargeStep;
			if (ActiveConfiguration.IsVertical)
				offset = new Vector(offset.Y, offset.X);
			return offset;
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Saves the active configuration as the last one and ignores any failure. It then unhooks
		/// from the static KeyboardHook event, which would otherwise keep a reference to this
		/// window.
		/// </summary>
		private void OnClosed(object sender, EventArgs e)
		{
			if (_configurationStorage != null)
			{
				try
				{
					using (var stream = _configurationStorage.CreateFile(LastConfigurationPath))
					{
						ActiveConfiguration.Model.ToXElement().Save(stream);
					}
				}
				catch
				{
					// ignored
				}
			}
			KeyboardHook.KeyDown -= OnGlobalKeyDown;
		}

		/// <summary>
		/// Records this process's id for the Scroll Lock check in OnGlobalKeyDown.
		/// </summary>
		private void OnActivated(object sender, EventArgs e)
		{
			App.LastActiveProcessNumber = Process.GetCurrentProcess().Id;
		}

		/// <summary>
		/// Every size change, including one caused by rotation, is written back to the model, and
		/// the region is rebuilt because the hole has moved on screen.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			ActiveConfiguration.Model.WindowSize = new Size(this.Width, this.Height);
			InvalidateRegion(sender, e);
		}

		/// <summary>
		/// One handler serves both the unit items and the display items. The Tag is parsed as a
		/// ScaleUnit first and then as a ScaleDisplay.
		/// </summary>
		private void OnScaleUnitChecked(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			var item = e.OriginalSource as MenuItem;
			if (menu != null && item != null)
			{
				ScaleUnit unit;
				if (Enum.TryParse((string) item.Tag, out unit))
				{
					this.ScaleUnit = unit;
					return;
				}
				ScaleDisplay display;
				if (Enum.TryParse((string) item.Tag, out display))
				{
					this.ScaleDisplay = display;
				}
			}
		}

		/// <summary>
		/// An item is checked when its Tag equals the name of the current unit or the current
		/// display.
		/// </summary>
		private void OnScaleUnitListOpened(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			if (menu != null)
			{
				foreach (var item in menu.Items.OfType<MenuItem>())
				{
					item.IsChecked =
						Equals(item.Tag, ScaleUnit.ToString()) ||
						Equals(item.Tag, ScaleDisplay.ToString());
				}
			}
		}

		/// <summary>
		/// Reuses an open help window if there is one, so at most one is created from here.
		/// </summary>
		private void OnHelpClick(object sender, EventArgs e)
		{
			var help = Application.Current.Windows.OfType<HelpWindow>().FirstOrDefault();
			if (help == null)
			{
				help = new HelpWindow {
					Owner = this
				};
				help.Show();
			}
			help.Activate();
		}
	}
}
