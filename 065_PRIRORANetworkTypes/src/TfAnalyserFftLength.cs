namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// TF-Analyser FFT length enum
    /// </summary>
    public enum TfAnalyserFftLength : int
    {
        // WARNING: THIS IS NOT THE FFT LENGTH VALUE, BUT IT IS AN INDEX ONLY.
        // The FftLengthValueEnum actually stores must be either 128, 256, 512, etc.
        // as some objects use this to set the FFT length.

        [System.ComponentModel.Description("128")]
        Fft128 = 0,
        [System.ComponentModel.Description("256")]
        Fft256,
        [System.ComponentModel.Description("512")]
        Fft512,
        [System.ComponentModel.Description("1k")]
        Fft1K,
        [System.ComponentModel.Description("2k")]
        Fft2K,
        [System.ComponentModel.Description("4k")]
        Fft4K,
        [System.ComponentModel.Description("8k")]
        Fft8K,
        [System.ComponentModel.Description("16k")]
        Fft16K,
        [System.ComponentModel.Description("32k")]
        Fft32K,
        [System.ComponentModel.Description("64k")]
        Fft64K,
        [System.ComponentModel.Description("128k")]
        Fft128K,
        [System.ComponentModel.Description("256k")]
        Fft256K,
        [System.ComponentModel.Description("512k")]
        Fft512K,
    }
}
