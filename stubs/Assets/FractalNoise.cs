// Stand-in for FractalNoise of Unity's procedural examples: Musgrave's hybrid multifractal over 2D gradient noise,
// with a fixed permutation so that every run gives the same values.
using System;

public class FractalNoise
{
	static readonly int[] permutation = Permutation();

	readonly float lacunarity;
	readonly float octaves;
	readonly float[] exponents;

	// h: how fast the octaves' weights fall; lacunarity: the frequency step between octaves; octaves: how many,
	// the fraction adding a part of one more.
	public FractalNoise(float h, float lacunarity, float octaves)
	{
		this.lacunarity = lacunarity;
		this.octaves = octaves;
		exponents = new float[(int)octaves + 1];
		float frequency = 1f;
		for (int i = 0; i < exponents.Length; i++)
		{
			exponents[i] = (float)Math.Pow(frequency, -h);
			frequency *= lacunarity;
		}
	}

	// Each octave is weighted by the ones before it, so rough areas get rougher and smooth ones stay smooth.
	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (Noise(x, y) + offset) * exponents[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;
		int i = 1;
		for (; weight > 0.001f && i < (int)octaves; i++)
		{
			if (weight > 1f)
			{
				weight = 1f;
			}
			float signal = (Noise(x, y) + offset) * exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}
		float remainder = octaves - (int)octaves;
		if (remainder != 0f)
		{
			result += remainder * Noise(x, y) * exponents[i];
		}
		return result;
	}

	// Gradient noise: zero at every integer point, about -1 to 1 between them.
	static float Noise(float x, float y)
	{
		int ix = (int)Math.Floor(x);
		int iy = (int)Math.Floor(y);
		float fx = x - ix;
		float fy = y - iy;
		ix &= 255;
		iy &= 255;
		float u = Fade(fx);
		float v = Fade(fy);
		int a = permutation[ix] + iy;
		int b = permutation[ix + 1] + iy;
		float bottom = Lerp(Gradient(permutation[a], fx, fy), Gradient(permutation[b], fx - 1f, fy), u);
		float top = Lerp(Gradient(permutation[a + 1], fx, fy - 1f), Gradient(permutation[b + 1], fx - 1f, fy - 1f), u);
		return Lerp(bottom, top, v);
	}

	static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	// One of eight directions, picked by the hash, dotted with the offset from the lattice point.
	static float Gradient(int hash, float x, float y)
	{
		switch (hash & 7)
		{
			case 0: return x + y;
			case 1: return -x + y;
			case 2: return x - y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}

	static int[] Permutation()
	{
		Random random = new Random(0);
		int[] p = new int[256];
		for (int i = 0; i < 256; i++)
		{
			p[i] = i;
		}
		for (int i = 255; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int t = p[i];
			p[i] = p[j];
			p[j] = t;
		}
		int[] table = new int[512];
		for (int i = 0; i < 512; i++)
		{
			table[i] = p[i & 255];
		}
		return table;
	}
}
