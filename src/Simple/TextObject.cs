/*
 * Holds a read-only text string paired with a Unity color, which is white unless the two-argument
 * constructor supplies one.
 */
using UnityEngine;

namespace Simple {
	public class TextObject {
		private Color m_color;
		private string m_text;

		public TextObject(string txt) {
			m_color = Color.white;
			m_text = txt;
		}

		public TextObject(string txt, Color clr) {
			m_color = clr;
			m_text = txt;
		}

		public Color color {
			get { return m_color; }
		}

		public string text {
			get { return m_text; }
		}
	}

}
