using System;

namespace WelmeLio.Core.Rendering.ColorControl.ColorWheel
{
    /// <summary>
    /// A colour as hue (0 to 360 degrees), saturation and luminosity (0 to 1), worked out from
    /// its red, green and blue bytes.
    /// </summary>
    public class HSLColor
    {
        private readonly double _dblHue;
        private readonly double _dblSaturation;
        private readonly double _dblLuminosity;

        /// <summary>
        /// Converts a red, green, blue colour.
        /// </summary>
        public HSLColor(byte r, byte g, byte b)
        {
            double dblR = r / 255.0;
            double dblG = g / 255.0;
            double dblB = b / 255.0;
            double dblMax = Math.Max(dblR, Math.Max(dblG, dblB));
            double dblMin = Math.Min(dblR, Math.Min(dblG, dblB));
            double dblDelta = dblMax - dblMin;

            _dblLuminosity = (dblMax + dblMin) / 2.0;
            if (dblDelta == 0.0)
            {
                _dblHue = 0.0;
                _dblSaturation = 0.0;
                return;
            }

            _dblSaturation = _dblLuminosity <= 0.5
                ? dblDelta / (dblMax + dblMin)
                : dblDelta / (2.0 - dblMax - dblMin);

            double dblHue;
            if (dblMax == dblR)
                dblHue = (dblG - dblB) / dblDelta + (dblG < dblB ? 6.0 : 0.0);
            else if (dblMax == dblG)
                dblHue = (dblB - dblR) / dblDelta + 2.0;
            else
                dblHue = (dblR - dblG) / dblDelta + 4.0;
            _dblHue = dblHue * 60.0;
        }

        /// <summary>
        /// Hue in degrees, 0 up to 360.
        /// </summary>
        public double Hue
        {
            get { return _dblHue; }
        }

        /// <summary>
        /// Saturation, 0 to 1.
        /// </summary>
        public double Saturation
        {
            get { return _dblSaturation; }
        }

        /// <summary>
        /// Luminosity, 0 to 1.
        /// </summary>
        public double Luminosity
        {
            get { return _dblLuminosity; }
        }
    }
}
