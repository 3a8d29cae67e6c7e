using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>
	/// Draws a scale along the element's longer side, from its start: a minor mark every
	/// MinorLength, a longer major mark every MajorLength and, at the n-th major mark, the label
	/// string.Format(UnitFormat, n * UnitFactor).
	/// </summary>
	public class ScaleVisual : FrameworkElement
	{
		private const double MinorMarkLength = 5;
		private const double MajorMarkLength = 10;
		public static readonly DependencyProperty UnitFormatProperty = DependencyProperty.Register("UnitFormat", typeof(string), typeof(ScaleVisual), new FrameworkPropertyMetadata("{0}", FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty UnitFactorProperty = DependencyProperty.Register("UnitFactor", typeof(double), typeof(ScaleVisual), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty MajorLengthProperty = DependencyProperty.Register("MajorLength", typeof(double), typeof(ScaleVisual), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty MinorLengthProperty = DependencyProperty.Register("MinorLength", typeof(double), typeof(ScaleVisual), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>The format of one label's number, such as "{0:N0} px".</summary>
		public string UnitFormat
		{
			get { return (string) GetValue(UnitFormatProperty); }
			set { SetValue(UnitFormatProperty, value); }
		}

		/// <summary>The number one major mark stands for.</summary>
		public double UnitFactor
		{
			get { return (double) GetValue(UnitFactorProperty); }
			set { SetValue(UnitFactorProperty, value); }
		}

		/// <summary>The distance between major marks, in device-independent units.</summary>
		public double MajorLength
		{
			get { return (double) GetValue(MajorLengthProperty); }
			set { SetValue(MajorLengthProperty, value); }
		}

		/// <summary>The distance between minor marks, in device-independent units.</summary>
		public double MinorLength
		{
			get { return (double) GetValue(MinorLengthProperty); }
			set { SetValue(MinorLengthProperty, value); }
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var horizontal = ActualWidth >= ActualHeight;
			var length = horizontal ? ActualWidth : ActualHeight;
			var minorsPerMajor = (int) Math.Round(MajorLength / MinorLength);
			var pen = new Pen(Brushes.Black, 1);
			var typeface = new Typeface(SystemFonts.MessageFontFamily.Source);
			var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
			for (var i = 0; i * MinorLength <= length; i++)
			{
				var position = i * MinorLength;
				var major = i % minorsPerMajor == 0;
				var markLength = major ? MajorMarkLength : MinorMarkLength;
				if (horizontal)
					drawingContext.DrawLine(pen, new Point(position, 0), new Point(position, markLength));
				else
					drawingContext.DrawLine(pen, new Point(0, position), new Point(markLength, position));
				if (major && i > 0)
				{
					var label = new FormattedText(string.Format(UnitFormat, i / minorsPerMajor * UnitFactor), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 10, Brushes.Black, pixelsPerDip);
					if (horizontal)
						drawingContext.DrawText(label, new Point(position - label.Width / 2, MajorMarkLength));
					else
						drawingContext.DrawText(label, new Point(MajorMarkLength, position - label.Height / 2));
				}
			}
		}
	}
}
