/*
 * Settings for one save, written from the library's callers. Incremental appends the changed
 * objects to the loaded bytes; Optimized rewrites the whole file and drops unused objects. A
 * standard profile or new encryption also forces a full rewrite, because the standard's objects
 * and the encryption dictionary are only written in one. The write-time cleanup switches and the
 * font substitution come from the PDF/A converters; the write context is attached by SaveCore
 * through CreateWithWriteContext, on a copy that shares everything else.
 */
namespace Xceed.PdfLibrary.NET
{
  public sealed class SaveOptions
  {
    public SaveOptions()
    {
    }

    /// <summary>
    /// A new instance on each call, since callers set Standards on the result.
    /// </summary>
    public static SaveOptions Incremental
    {
      get { return new SaveOptions(); }
    }

    public static SaveOptions Optimized
    {
      get { return new SaveOptions() { RemoveUnusedObjects = true }; }
    }

    public EncryptionOptions Encryption { get; set; }

    public string Language { get; set; }

    public bool RemoveUnusedObjects { get; set; }

    public PdfStandardOptions Standards { get; set; }

    internal PdfStandardConversionMode ConversionMode { get; set; }

    internal FontSubstitutionProvider FontSubstitutionProvider { get; set; }

    internal PdfAFontSubstitutionResult FontSubstitutionResult { get; set; }

    internal PdfStandardConversionWriteOptions PdfWriteCleanupOptions { get; private set; } = new PdfStandardConversionWriteOptions();

    internal PdfWriteContext WriteContext { get; private set; }

    /// <summary>
    /// Repairs are made only for a conversion to a standard in best-effort mode; in strict mode the
    /// document is validated as it is.
    /// </summary>
    internal bool AllowStandardConversionRepairs()
    {
      return this.HasStandardProfile() && ( this.ConversionMode == PdfStandardConversionMode.BestEffort );
    }

    internal SaveOptions CreateWithWriteContext( PdfWriteContext writeContext )
    {
      SaveOptions copy = ( SaveOptions )this.MemberwiseClone();
      copy.WriteContext = writeContext;
      return copy;
    }

    internal bool FullRewrite()
    {
      return this.RemoveUnusedObjects || this.HasStandardProfile() || this.HasEncryption();
    }

    /// <summary>
    /// Maps a font to its substitute from FontSubstitutionResult, or to itself.
    /// </summary>
    internal Font GetEffectiveFont( Font font )
    {
      return ( this.FontSubstitutionResult != null ) ? this.FontSubstitutionResult.GetEffectiveFont( font ) : font;
    }

    internal bool HasEncryption()
    {
      return this.Encryption != null;
    }

    internal bool HasStandardProfile()
    {
      return this.Standards != null;
    }
  }
}
