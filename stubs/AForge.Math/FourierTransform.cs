// Stand-in for AForge.Math (AForge.NET): discrete Fourier transform in place.
using System;

namespace AForge.Math
{
    public static class FourierTransform
    {
        public enum Direction
        {
            Forward = 1,
            Backward = -1
        };

        /// <summary>
        /// Direct O(n^2) DFT; the forward transform is divided by n so that Backward(Forward(x)) == x.
        /// </summary>
        public static void DFT(Complex[] data, Direction direction)
        {
            int n = data.Length;
            var dst = new Complex[n];
            double sign = direction == Direction.Forward ? -1.0 : 1.0;
            for (int k = 0; k < n; k++)
            {
                double re = 0, im = 0;
                for (int t = 0; t < n; t++)
                {
                    double arg = sign * 2.0 * System.Math.PI * ((long)k * t % n) / n;
                    double cos = System.Math.Cos(arg), sin = System.Math.Sin(arg);
                    re += data[t].Re * cos - data[t].Im * sin;
                    im += data[t].Re * sin + data[t].Im * cos;
                }
                dst[k] = new Complex(re, im);
            }
            for (int k = 0; k < n; k++)
            {
                if (direction == Direction.Forward)
                    data[k] = new Complex(dst[k].Re / n, dst[k].Im / n);
                else
                    data[k] = dst[k];
            }
        }
    }
}
