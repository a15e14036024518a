// Stand-in for AForge.Math (AForge.NET): the complex number the oscilloscope's FFT uses.
using System;

namespace AForge.Math
{
    public struct Complex
    {
        public double Re;
        public double Im;

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        public double Magnitude
        {
            get { return System.Math.Sqrt(Re * Re + Im * Im); }
        }
    }
}
