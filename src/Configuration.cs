/*
 * Holds one ruler's saved state and turns it into a flat XML element and back. Callers start from
 * a clone of Default, so the template itself stays unchanged. ToXElement and FromXElement use the
 * same attribute names. Sizes and vectors are written as invariant "x,y" text, so a file saved
 * under one culture reads back under another.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>The saved state of one ruler.</summary>
	public class Configuration
	{
		/// <summary>The default ruler. Callers clone it and never change it.</summary>
		public static readonly Configuration Default = new Configuration {
			Orientation = Orientation.Horizontal,
			ScaleUnit = ScaleUnit.Pixel,
			ScaleDisplay = ScaleDisplay.Both,
			WindowSize = new Size(600, 80),
			SmallStep = new Vector(1, 1),
			LargeStep = new Vector(10, 10),
			HoleSize = new Size(200, 50)
		};

		public Orientation Orientation { get; set; }
		public ScaleUnit ScaleUnit { get; set; }
		public ScaleDisplay ScaleDisplay { get; set; }
		public Size WindowSize { get; set; }
		/// <summary>The step of an arrow key; X runs along the ruler.</summary>
		public Vector SmallStep { get; set; }
		/// <summary>The step of an arrow key with Ctrl; X runs along the ruler.</summary>
		public Vector LargeStep { get; set; }
		public bool HasHole { get; set; }
		public Size HoleSize { get; set; }
		/// <summary>
		/// WindowHomeLeft and WindowHomeTop are saved even when this is false.
		/// </summary>
		public bool HasWindowHome { get; set; }
		public double WindowHomeLeft { get; set; }
		public double WindowHomeTop { get; set; }

		/// <summary>
		/// Every property is a value type (an enum, Size, Vector, bool or double), so this shallow
		/// copy shares no state with its source. Changing the clone leaves Default untouched.
		/// </summary>
		public Configuration Clone()
		{
			return (Configuration) MemberwiseClone();
		}

		/// <summary>Sizes and vectors are written as "x,y" in the invariant culture.</summary>
		public XElement ToXElement()
		{
			// Bools and doubles go through XAttribute's own XML conversion, which ignores the
			// culture. The default WindowSize, for example, is written as "600,80" and the default
			// HasHole as "false".
			return new XElement("Configuration",
				new XAttribute("Orientation", Orientation),
				new XAttribute("ScaleUnit", ScaleUnit),
				new XAttribute("ScaleDisplay", ScaleDisplay),
				new XAttribute("WindowSize", WindowSize.ToString(CultureInfo.InvariantCulture)),
				new XAttribute("SmallStep", SmallStep.ToString(CultureInfo.InvariantCulture)),
				new XAttribute("LargeStep", LargeStep.ToString(CultureInfo.InvariantCulture)),
				new XAttribute("HasHole", HasHole),
				new XAttribute("HoleSize", HoleSize.ToString(CultureInfo.InvariantCulture)),
				new XAttribute("HasWindowHome", HasWindowHome),
				new XAttribute("WindowHomeLeft", WindowHomeLeft),
				new XAttribute("WindowHomeTop", WindowHomeTop));
		}

		/// <summary>
		/// Enums are parsed from their names, such as "Horizontal". Enum.Parse and the bool and
		/// double casts throw when an attribute is missing.
		/// </summary>
		public static Configuration FromXElement(XElement element)
		{
			return new Configuration {
				Orientation = (Orientation) Enum.Parse(typeof(Orientation), (string) element.Attribute("Orientation")),
				ScaleUnit = (ScaleUnit) Enum.Parse(typeof(ScaleUnit), (string) element.Attribute("ScaleUnit")),
				ScaleDisplay = (ScaleDisplay) Enum.Parse(typeof(ScaleDisplay), (string) element.Attribute("ScaleDisplay")),
				WindowSize = Size.Parse((string) element.Attribute("WindowSize")),
				SmallStep = Vector.Parse((string) element.Attribute("SmallStep")),
				LargeStep = Vector.Parse((string) element.Attribute("LargeStep")),
				HasHole = (bool) element.Attribute("HasHole"),
				HoleSize = Size.Parse((string) element.Attribute("HoleSize")),
				HasWindowHome = (bool) element.Attribute("HasWindowHome"),
				WindowHomeLeft = (double) element.Attribute("WindowHomeLeft"),
				WindowHomeTop = (double) element.Attribute("WindowHomeTop")
			};
		}
	}
}
