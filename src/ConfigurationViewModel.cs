using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>
	/// The view of a ruler's configuration. Each property reads and writes through to the model,
	/// so what is saved is what is shown.
	/// </summary>
	public class ConfigurationViewModel : INotifyPropertyChanged
	{
		private ConfigurationViewModel(Configuration model)
		{
			Model = model;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public Configuration Model { get; private set; }

		public Orientation Orientation
		{
			get { return Model.Orientation; }
			set
			{
				Model.Orientation = value;
				OnPropertyChanged("Orientation", "IsVertical");
			}
		}

		public bool IsVertical
		{
			get { return Orientation == Orientation.Vertical; }
			set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
		}

		public bool HasHole
		{
			get { return Model.HasHole; }
			set
			{
				Model.HasHole = value;
				OnPropertyChanged("HasHole");
			}
		}

		public Size HoleSize
		{
			get { return Model.HoleSize; }
			set
			{
				Model.HoleSize = value;
				OnPropertyChanged("HoleSize", "HoleWidth", "HoleHeight");
			}
		}

		/// <summary>A width below zero, which a thumb can ask for, makes the hole zero wide.</summary>
		public double HoleWidth
		{
			get { return HoleSize.Width; }
			set { HoleSize = new Size(Math.Max(0, value), HoleSize.Height); }
		}

		/// <summary>A height below zero, which a thumb can ask for, makes the hole zero high.</summary>
		public double HoleHeight
		{
			get { return HoleSize.Height; }
			set { HoleSize = new Size(HoleSize.Width, Math.Max(0, value)); }
		}

		public bool HasWindowHome
		{
			get { return Model.HasWindowHome; }
			set
			{
				Model.HasWindowHome = value;
				OnPropertyChanged("HasWindowHome");
			}
		}

		/// <summary>Setting it sets a home position.</summary>
		public double WindowHomeLeft
		{
			get { return Model.WindowHomeLeft; }
			set
			{
				Model.WindowHomeLeft = value;
				HasWindowHome = true;
				OnPropertyChanged("WindowHomeLeft");
			}
		}

		/// <summary>Setting it sets a home position.</summary>
		public double WindowHomeTop
		{
			get { return Model.WindowHomeTop; }
			set
			{
				Model.WindowHomeTop = value;
				HasWindowHome = true;
				OnPropertyChanged("WindowHomeTop");
			}
		}

		public static ConfigurationViewModel CreateFor(Configuration model)
		{
			return new ConfigurationViewModel(model);
		}

		private void OnPropertyChanged(params string[] propertyNames)
		{
			var handler = PropertyChanged;
			if (handler == null)
				return;
			foreach (var name in propertyNames)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
