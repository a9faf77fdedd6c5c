/*
 * Input formats for the ambisonics transcoder, two A-format and two B-format, each with a
 * Description label.
 */
using System;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum AmbisonicsTranscoderInputFormat
    {
        [Description( "Sennheiser AMBEO" )] AFormatSennAmbeo = 0,
        [Description( "A - Type 2" )] AFormatSfieldSps200 = 1,
        [Description( "B - FuMa" )] BFormatFuMa = 2,
        [Description( "B - AmbiX" )] BFormatAmbiX = 3,
    }
}
