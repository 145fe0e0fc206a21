/*
 * Lists JPEG marker codes as byte values; in a file each code follows a 0xFF byte. Because the
 * enum is byte-backed, a code read from the stream casts to it directly.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum JpegMarker: byte
  {
    /// <summary>
    /// Start-of-frame codes lie between 0xC0 and 0xCF, but DHT at 0xC4 and DAC at 0xCC fall in that
    /// range and 0xC8 is not listed, so a range test alone would misidentify markers.
    /// </summary>
    SOF0 = 0xC0, // Start Of Frame(Baseline DCT);
    SOF1 = 0xC1, // Start Of Frame(Extended Sequential DCT)
    SOF2 = 0xC2, // Start Of Frame(Progressive DCT) 
    SOF3 = 0xC3, // Start Of Frame(Lossless seq.)

    DHT  = 0xC4, // Define Huffman Table

    SOF5 = 0xC5, // Start Of Frame(Differential seq.)
    SOF6 = 0xC6, // Start Of Frame(Differential prog.)
    SOF7 = 0xC7, // Start Of Frame(Differential lossless)

    SOF9 = 0xC9, // Start Of Frame(Extend. sequential, arithmetic code)
    SOF10 = 0xCA, // Start Of Frame(Progressive, arithm. code)
    SOF11 = 0xCB, // Start Of Frame(Lossless, arithm. code)

    DAC  = 0xCC, // Define Arithmetic Coding Conditioning

    SOF13 = 0xCD,// Start Of Frame(Differential seq., arithm. code)
    SOF14 = 0xCE,// Start Of Frame(Differential prog., arithm. code)
    SOF15 = 0xCF,// Start Of Frame(Differential lossless, arithm. code)

    // Restart interval markers are interval of the mcu block flow.
    RST0 = 0xD0, // 1101 0000 (binary)
    /// <summary>
    /// The restart markers cycle from RST0 to RST7 in sequence and, like SOI and EOI, have no
    /// length field after them.
    /// </summary>
    RST1 = 0xD1, // 1101 0001 (binary)
    RST2 = 0xD2, // 1101 0010 (binary)
    RST3 = 0xD3, // 1101 0011 (binary)
    RST4 = 0xD4, // 1101 0100 (binary)
    RST5 = 0xD5, // 1101 0101 (binary)
    RST6 = 0xD6, // 1101 0110 (binary)
    RST7 = 0xD7, // 1101 0111 (binary)

    SOI  = 0xD8, // Start Of Image marker. Starts a chunk of data, sequence.
    EOI  = 0xD9, // End Of Image marker. Ends a chunk of data, sequence.

    /// <summary>
    /// Entropy-coded data follows SOS; within it, a 0xFF data byte is followed by 0x00, so a
    /// scanner looking for the next marker skips those pairs.
    /// </summary>
    SOS  = 0xDA, // Start Of Scan marker. Starts a sequence of data blocks.

    DQT  = 0xDB, // Define Quantization Table marker.
    DNL  = 0xDC, // Define Number of Lines.
    DRI  = 0xDD, // Define Restart Interval.
    DHP  = 0xDE, // Define Hierarchical Progression.
    EXP  = 0xDF, // Expand Reference Components.
 
    /// <summary>
    /// Segments other than SOI, EOI and RSTn begin with a two-byte big-endian length, which counts
    /// those two bytes but not the marker itself.
    /// </summary>
    APP0  = 0xE0, // Application segment for JFIF.
    APP1  = 0xE1, // Application segment for EXIF.
    APP2  = 0xE2, // Application segment 2.
    APP3  = 0xE3, // Application segment 3.
    APP4  = 0xE4, // Application segment 4.
    APP5  = 0xE5, // Application segment 5.
    APP6  = 0xE6, // Application segment 6.
    APP7  = 0xE7, // Application segment 7.
    APP8  = 0xE8, // Application segment 8.
    APP9  = 0xE9, // Application segment 9.
    APP10 = 0xEA, // Application segment 10.
    APP11 = 0xEB, // Application segment 11.
    APP12 = 0xEC, // Application segment 12.
    APP13 = 0xED, // Application segment 13.
    APP14 = 0xEE, // Application segment 14.
    APP15 = 0xEF, // Application segment 15.

    VER = 0xF0,
    DTI = 0xF1,
    DTT = 0xF2,
    SRF = 0xF3,
    SRS = 0xF4,
    DCR = 0xF5,
    DQS = 0xF6,
    COM = 0xFE // Comment marker.
  };
}
