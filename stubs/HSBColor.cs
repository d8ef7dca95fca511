// Stand-in for the outside colour helper HSBColor: a colour as hue, saturation and brightness,
// each from 0 to 1, with a real conversion from and to the engine's RGB Color.
using UnityEngine;

public struct HSBColor {
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b) {
		this.h = h;
		this.s = s;
		this.b = b;
		a = 1;
	}

	public static HSBColor FromColor(Color color) {
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float d = max - min;
		float hue = 0;
		if (d > 0) {
			if (max == color.r)
				hue = (color.g - color.b) / d;
			else if (max == color.g)
				hue = 2 + (color.b - color.r) / d;
			else
				hue = 4 + (color.r - color.g) / d;
			hue = Mathf.Repeat(hue / 6, 1);
		}
		HSBColor c = new HSBColor(hue, max > 0 ? d / max : 0, max);
		c.a = color.a;
		return c;
	}

	public static Color ToColor(HSBColor hsb) {
		float sector = Mathf.Repeat(hsb.h, 1) * 6;
		int i = (int)sector;
		float f = sector - i;
		float v = hsb.b;
		float p = v * (1 - hsb.s);
		float q = v * (1 - hsb.s * f);
		float t = v * (1 - hsb.s * (1 - f));
		switch (i % 6) {
			case 0: return new Color(v, t, p, hsb.a);
			case 1: return new Color(q, v, p, hsb.a);
			case 2: return new Color(p, v, t, hsb.a);
			case 3: return new Color(p, q, v, hsb.a);
			case 4: return new Color(t, p, v, hsb.a);
			default: return new Color(v, p, q, hsb.a);
		}
	}
}
