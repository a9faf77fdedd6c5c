/*
 * Sets the ranges of the pan parameters. Left to right runs from -1 to 1 with centre 0, front to
 * rear and bottom to top run from 0 to 1, and width, depth, height and divergence top out at 100.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class PanConstants
    {
        public const double Left = -1.0;
        public const double Centre = 0.0;
        public const double Right = 1.0;
        public const double Front = 0.0;
        public const double Rear = 1.0;
        public const double MidFrontRear = 0.5;
        public const double Bottom = 0.0;
        public const double Top = 1.0;
        public const double MaxWidth = 100;
        public const double MaxDepth = 100;
        public const double MaxHeight = 100;
        public const double MaxDivergence = 100;
        /// <summary>
        /// Theta angle runs from -180 to 180 with centre 0. Spread runs from 0 to 360, and width
        /// may go negative, down to -300.
        /// </summary>
        public const double MinThetaAngle = -180;
        public const double MaxThetaAngle = 180;
        public const double CentreThetaAngle = 0;
        public const double MinThetaSpread = 0;
        public const double MaxThetaSpread = 360;
        public const double MinThetaWidth = -300;
        public const double MaxThetaWidth = 300;
    }
}
