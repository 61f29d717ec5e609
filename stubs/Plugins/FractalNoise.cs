// Stand-in for the FractalNoise class SmoothRandom uses: a small working replacement computing
// hybrid multifractal noise (Musgrave's method) over a 2D gradient noise written here.
using System;

public class FractalNoise
{
	private readonly float _lacunarity;
	private readonly float _octaves;

	/// <summary>
	/// Weight of each octave: frequency^-H, the frequency growing by the lacunarity per octave.
	/// </summary>
	private readonly float[] _exponents;

	public FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		_lacunarity = inLacunarity;
		_octaves = inOctaves;
		_exponents = new float[(int)inOctaves + 1];
		float frequency = 1f;
		for (int i = 0; i < _exponents.Length; i++)
		{
			_exponents[i] = (float)Math.Pow(frequency, -inH);
			frequency *= inLacunarity;
		}
	}

	/// <summary>
	/// Sums octaves of noise, each weighted by the ones before it, so smooth stretches stay smooth
	/// and rough ones get rougher; a fractional octave count adds a partial last octave.
	/// </summary>
	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (Noise(x, y) + offset) * _exponents[0];
		float weight = result;
		x *= _lacunarity;
		y *= _lacunarity;

		int octave = 1;
		for (; octave < (int)_octaves; octave++)
		{
			if (weight > 1f)
			{
				weight = 1f;
			}
			float signal = (Noise(x, y) + offset) * _exponents[octave];
			result += weight * signal;
			weight *= signal;
			x *= _lacunarity;
			y *= _lacunarity;
		}

		float remainder = _octaves - (int)_octaves;
		if (remainder != 0f)
		{
			result += remainder * Noise(x, y) * _exponents[octave];
		}
		return result;
	}

	/// <summary>
	/// Gradient noise in about [-1, 1]: a pseudo-random unit gradient at each lattice point, the
	/// four corner contributions blended with a quintic fade.
	/// </summary>
	private static float Noise(float x, float y)
	{
		int x0 = (int)Math.Floor(x);
		int y0 = (int)Math.Floor(y);
		float fx = x - x0;
		float fy = y - y0;
		float u = Fade(fx);
		float v = Fade(fy);

		float bottom = Lerp(Corner(x0, y0, fx, fy), Corner(x0 + 1, y0, fx - 1f, fy), u);
		float top = Lerp(Corner(x0, y0 + 1, fx, fy - 1f), Corner(x0 + 1, y0 + 1, fx - 1f, fy - 1f), u);
		return Lerp(bottom, top, v) * 1.41421356f;
	}

	private static float Corner(int ix, int iy, float dx, float dy)
	{
		uint hash = unchecked((uint)ix * 0x8DA6B343u ^ (uint)iy * 0xD8163841u);
		hash ^= hash >> 13;
		hash = unchecked(hash * 0x5BD1E995u);
		hash ^= hash >> 15;
		double angle = hash * (2.0 * Math.PI / 4294967296.0);
		return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
	}

	private static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	private static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}
}
