/*
 * Stand-in for the outside FractalNoise script that SmoothRandom uses: smooth gradient noise in two
 * dimensions, summed over octaves as a hybrid multifractal. H sets how fast the octaves' weights
 * fall, lacunarity the step in frequency between octaves, and octaves how many are summed.
 */
using System;

public class FractalNoise
{
    float[] exponents;
    float lacunarity;
    float octaves;

    public FractalNoise(float inH, float inLacunarity, float inOctaves)
    {
        lacunarity = inLacunarity;
        octaves = inOctaves;
        exponents = new float[(int)octaves + 1];
        float frequency = 1;
        for (int i = 0; i < exponents.Length; i++)
        {
            exponents[i] = (float)Math.Pow(frequency, -inH);
            frequency *= lacunarity;
        }
    }

    /// <summary>
    /// Each octave adds its noise weighted by the signal so far, so rough areas grow rougher and
    /// calm ones stay calm; the fraction of octaves beyond the last whole one is added in part.
    /// </summary>
    public float HybridMultifractal(float x, float y, float offset)
    {
        float result = (Noise(x, y) + offset) * exponents[0];
        float weight = result;
        x *= lacunarity;
        y *= lacunarity;
        int i = 1;
        for (; i < (int)octaves; i++)
        {
            if (weight > 1)
            {
                weight = 1;
            }
            float signal = (Noise(x, y) + offset) * exponents[i];
            result += weight * signal;
            weight *= signal;
            x *= lacunarity;
            y *= lacunarity;
        }
        float rest = octaves - (int)octaves;
        result += rest * Noise(x, y) * exponents[i];
        return result;
    }

    /// <summary>
    /// Gradient noise: each lattice corner has a pseudo-random gradient, and the dot products are
    /// blended with a smooth step, giving values near -1..1 that change smoothly.
    /// </summary>
    static float Noise(float x, float y)
    {
        int x0 = (int)Math.Floor(x);
        int y0 = (int)Math.Floor(y);
        float fx = x - x0;
        float fy = y - y0;
        float u = Fade(fx);
        float v = Fade(fy);
        float a = Lerp(Corner(x0, y0, fx, fy), Corner(x0 + 1, y0, fx - 1, fy), u);
        float b = Lerp(Corner(x0, y0 + 1, fx, fy - 1), Corner(x0 + 1, y0 + 1, fx - 1, fy - 1), u);
        return Lerp(a, b, v) * 1.4f;
    }

    static float Corner(int ix, int iy, float dx, float dy)
    {
        uint h = (uint)(ix * 374761393 + iy * 668265263);
        h = (h ^ (h >> 13)) * 1274126177;
        h ^= h >> 16;
        double angle = (h & 0xffff) / 65536.0 * Math.PI * 2;
        return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
    }

    static float Fade(float t)
    {
        return t * t * t * (t * (t * 6 - 15) + 10);
    }

    static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
}
