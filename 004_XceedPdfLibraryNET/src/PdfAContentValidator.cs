/*
 * Walks every page, the annotation normal appearance streams and any form XObjects they draw,
 * checking colour spaces, transparency, device-dependent rendering, external dependencies and
 * missing rendering resources according to the rule flags. A single PdfAColorFamily is threaded
 * through every step by ref and folded with CombineColorFamily; once all content is seen, it
 * selects the output intent stored on the context. Operators are validated after
 * PdfAContentOperatorRewriter has processed them, and font usage is collected for each operator
 * whatever the flags. The missing-resource check for the output intent runs last because it
 * depends on that intent.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAContentValidator
  {
    internal static void Validate( PdfStandardValidationContext context, PdfAContentValidationRules rules )
    {
      bool evaluateColorSpaces = rules.HasFlag( PdfAContentValidationRules.ColorSpaces );
      bool evaluateTransparency = rules.HasFlag( PdfAContentValidationRules.AllowedTransparency );
      bool evaluateMissingRenderingResources = rules.HasFlag( PdfAContentValidationRules.NoMissingRenderingResources );
      // Starts at None so the first family combined into it decides the document family.
      PdfAColorFamily documentColorFamily = PdfAColorFamily.None;
      // The pages are copied into a list because they are enumerated twice: once for colour space
      // resources and once in the per-page loop.
      List<Page> pages = new List<Page>();

      foreach( var page in context.Document.Pages )
      {
        pages.Add( page );
      }

      if( evaluateColorSpaces )
      {
        // Resource colour spaces across all pages seed the family before any page content is
        // examined.
        documentColorFamily = PdfAColorSpaceValidator.ValidateColorSpaceResources( pages, context );
      }

      foreach( var page in pages )
      {
        if( evaluateTransparency )
        {
          // The page's transparency group is read from the page tree node dictionary, and its
          // colour family joins the document family.
          PdfAColorFamily pageTransparencyColorFamily = PdfARenderingRuleValidator.ValidateTransparencyGroup(
            page.ObjectReference,
            page.PageTreeNode.Dictionary,
            "page",
            context );
          documentColorFamily = PdfAColorSpaceValidator.CombineColorFamily(
            documentColorFamily,
            pageTransparencyColorFamily,
            context );
        }
        // Raw content streams and then the page's external graphics states each return a family
        // that is folded in, in that order.
        var pageContentColorFamily = ValidatePageContentStreams( page, rules, context );
        documentColorFamily = PdfAColorSpaceValidator.CombineColorFamily( documentColorFamily, pageContentColorFamily, context );
        var pageGraphicsStateColorFamily = ValidatePageExternalGraphicsStateResources( page, rules, context );
        documentColorFamily = PdfAColorSpaceValidator.CombineColorFamily( documentColorFamily, pageGraphicsStateColorFamily, context );
        // Each page starts from the default graphics state, so state set on one page does not
        // carry into the next.
        IGraphicsState graphicsState = GraphicsState.Default;
        // Operators come from the page's parsed content items through the generator, not from the
        // raw content stream bytes.
        IEnumerable<PageContentOperator> pageOperators = GetPageOperatorsToValidate( context.Document, page );

        // The rewriter also receives context.Result, and the operators it returns are what get
        // validated.
        pageOperators = PdfAContentOperatorRewriter.RewriteOperators(
          context.Document,
          page.ObjectReference,
          pageOperators,
          context.SaveOptions,
          context.Result );

        ValidateOperators( page.ObjectReference, pageOperators, rules, context, ref graphicsState, ref documentColorFamily );
      }

      // Appearance streams are checked as streams first and then as operators, with the stream's
      // own object reference used to resolve resources.
      foreach( var appearanceStream in context.AnnotationNormalAppearanceStreams )
      {
        var streamColorFamily = ValidateStream( appearanceStream.Key, appearanceStream.Value, rules, "widget annotation appearance", context );
        documentColorFamily = PdfAColorSpaceValidator.CombineColorFamily( documentColorFamily, streamColorFamily, context );

        // Each appearance stream gets its own default graphics state, independent of the pages.
        IGraphicsState appearanceStreamGraphicsState = GraphicsState.Default;
        var appearanceOperators = PageContentOperatorExtractor.FromStream( appearanceStream.Value );
        appearanceOperators = PdfAContentOperatorRewriter.RewriteOperators(
          context.Document,
          appearanceStream.Key,
          appearanceOperators,
          context.SaveOptions,
          context.Result );

        ValidateOperators( appearanceStream.Key, appearanceOperators, rules, context, ref appearanceStreamGraphicsState, ref documentColorFamily );
      }

      // The output intent is set only when colour spaces were evaluated; otherwise the context
      // keeps whatever OutputIntent it already had.
      if( evaluateColorSpaces )
      {
        context.OutputIntent = PdfAColorSpaceValidator.GetOutputIntent( documentColorFamily );
      }

      // Runs after the intent is chosen because it checks the resources that intent requires.
      if( evaluateMissingRenderingResources )
      {
        PdfARenderingResourceValidator.ValidateRequiredOutputIntentResources( context.OutputIntent, context );
      }
    }

    private static IEnumerable<PageContentOperator> GetPageOperatorsToValidate( PdfDocument document, Page page )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );
      if( page == null )
        throw new ArgumentNullException( "page" );

      // The final generator argument is null here.
      var generator = new PageContentOperatorGenerator(
        document.ResourceRepository,
        page.UserSpace,
        page.ObjectReference,
        null );

      generator.AppendContentItems( page.ContentItems, page );
      return generator.Operators;
    }

    /// <summary>
    /// Applies the enabled checks to each operator in order, threading graphicsState and
    /// colorFamily by ref so state changes from earlier operators are visible to later ones. Font
    /// usage is collected for every operator, and form XObjects are descended into after the other
    /// checks.
    /// </summary>
    private static void ValidateOperators( IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, PdfAContentValidationRules rules, PdfStandardValidationContext validationContext, ref IGraphicsState graphicsState, ref PdfAColorFamily colorFamily )
    {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      bool evaluateColorSpaces = rules.HasFlag( PdfAContentValidationRules.ColorSpaces );
      bool evaluateExternalRenderingDependencies = rules.HasFlag( PdfAContentValidationRules.NoExternalRenderingDependencies );
      bool evaluateTransparency = rules.HasFlag( PdfAContentValidationRules.AllowedTransparency );
      bool evaluateDeviceDependentRendering = rules.HasFlag( PdfAContentValidationRules.NoDeviceDependentRendering );
      bool evaluateMissingRenderingResources = rules.HasFlag( PdfAContentValidationRules.NoMissingRenderingResources );

      foreach( PageContentOperator op in operators )
      {
        // Runs regardless of rules so font usage is gathered for every operator that is walked.
        PdfAFontValidator.CollectOperatorFontUsage( resourceContext, op, ref graphicsState, validationContext );

        if( evaluateColorSpaces )
        {
          PdfAColorFamily operatorColorFamily = PdfAColorSpaceValidator.ValidateOperator(
            resourceContext,
            op,
            ref graphicsState,
            validationContext );
          colorFamily = PdfAColorSpaceValidator.CombineColorFamily(
            colorFamily,
            operatorColorFamily,
            validationContext );
        }

        if( evaluateExternalRenderingDependencies )
        {
          PdfARenderingRuleValidator.ValidateOperatorRenderingRequirements(
            resourceContext,
            op,
            validationContext );
        }

        if( evaluateTransparency )
        {
          PdfAColorFamily operatorTransparencyColorFamily = PdfARenderingRuleValidator.ValidateOperatorAllowedTransparency( resourceContext, op, validationContext );
          colorFamily = PdfAColorSpaceValidator.CombineColorFamily( colorFamily, operatorTransparencyColorFamily, validationContext );
        }

        if( evaluateDeviceDependentRendering )
        {
          PdfARenderingRuleValidator.ValidateOperatorNoDeviceDependentRendering(
            resourceContext,
            op,
            validationContext );
        }

        if( evaluateMissingRenderingResources )
        {
          PdfARenderingResourceValidator.ValidateOperator( resourceContext, op, validationContext );
        }

        // Called last for each operator, with the graphics state as it stands after that
        // operator's own checks.
        ValidateFormXObject( resourceContext, op, rules, validationContext, graphicsState, ref colorFamily );
      }
    }

    /// <summary>
    /// Only a draw-object operator whose name resolves to an XObject that is a form is followed;
    /// images and unknown names return without any effect.
    /// </summary>
    private static void ValidateFormXObject( IndirectObjectReference resourceContext, PageContentOperator op, PdfAContentValidationRules rules, PdfStandardValidationContext validationContext, IGraphicsState graphicsState, ref PdfAColorFamily colorFamily )
    {
      DrawObjectOperator drawObjectOperator = op as DrawObjectOperator;
      if( drawObjectOperator == null )
        return;

      XObject xObject;
      bool xObjectExists = validationContext.Document.ResourceRepository.TryGetXObject(
        drawObjectOperator.DrawObjectName,
        resourceContext,
        out xObject );
      if( !xObjectExists )
        return;

      FormObjectDictionary formObjectDictionary;
      bool isFormXObject = FormObjectDictionary.TryCreate(
        xObject.StreamToken.StreamDictionary,
        out formObjectDictionary );
      if( !isFormXObject )
        return;

      // The nested walk writes to this local, so the caller's graphicsState variable is not
      // reassigned by anything the form does.
      IGraphicsState formXObjectGraphicsState = graphicsState;
      var formOperators = PageContentOperatorExtractor.FromStream( xObject.StreamToken );
      formOperators = PdfAContentOperatorRewriter.RewriteOperators(
        validationContext.Document,
        xObject.ObjectReference,
        formOperators,
        validationContext.SaveOptions,
        validationContext.Result );
      // Recurses with the form's own object reference as resource context, so names inside the
      // form resolve against its resources, and the colour family keeps accumulating into the
      // caller's value.
      if( !validationContext.FormXObjectsInProgress.Add( xObject.ObjectReference ) )
        return;
      try
      {
        ValidateOperators( xObject.ObjectReference, formOperators, rules, validationContext, ref formXObjectGraphicsState, ref colorFamily );
      }
      finally
      {
        validationContext.FormXObjectsInProgress.Remove( xObject.ObjectReference );
      }
    }

    /// <summary>
    /// Runs the stream-level checks enabled in rules; only the transparency check yields a colour
    /// family, so without AllowedTransparency the result is None.
    /// </summary>
    private static PdfAColorFamily ValidateStream( IndirectObjectReference resourceContext, StreamToken streamToken, PdfAContentValidationRules rules, string source, PdfStandardValidationContext validationContext )
    {
      PdfAColorFamily colorFamily = PdfAColorFamily.None;

      if( rules.HasFlag( PdfAContentValidationRules.NoExternalRenderingDependencies ) )
      {
        PdfARenderingRuleValidator.ValidateStreamNoExternalRenderingDependencies(
          streamToken,
          source,
          validationContext );
      }

      if( rules.HasFlag( PdfAContentValidationRules.AllowedTransparency ) )
      {
        colorFamily = PdfARenderingRuleValidator.ValidateStreamAllowedTransparency(
          resourceContext,
          streamToken,
          source,
          validationContext );
      }

      if( rules.HasFlag( PdfAContentValidationRules.NoMissingRenderingResources ) )
      {
        PdfARenderingResourceValidator.ValidateStream( streamToken, source, validationContext );
      }

      return colorFamily;
    }

    private static PdfAColorFamily ValidatePageContentStreams( Page page, PdfAContentValidationRules rules, PdfStandardValidationContext context )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      // None of the stream-level checks are enabled, so the Contents entry is not read.
      if( !rules.HasFlag( PdfAContentValidationRules.NoExternalRenderingDependencies )
        && !rules.HasFlag( PdfAContentValidationRules.AllowedTransparency )
        && !rules.HasFlag( PdfAContentValidationRules.NoMissingRenderingResources ) )
      {
        return PdfAColorFamily.None;
      }

      var contentToken = Page.GetToken<IToken>( context.Document, page.PageTreeNode, NameToken.Contents );

      return ValidateContentStreamToken( page.ObjectReference, contentToken, rules, "page content stream", context );
    }

    /// <summary>
    /// Contents may be a stream, a reference, or an array of either, so this resolves references
    /// and recurses into arrays, combining the children's families. A null token, a reference with
    /// no object behind it, or any other token type yields None.
    /// </summary>
    private static PdfAColorFamily ValidateContentStreamToken( IndirectObjectReference resourceContext, IToken token, PdfAContentValidationRules rules, string source, PdfStandardValidationContext validationContext )
    {
      if( token == null )
        return PdfAColorFamily.None;

      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
        return ValidateStream( resourceContext, streamToken, rules, source, validationContext );

      IndirectObjectReferenceToken indirectObjectReferenceToken = token as IndirectObjectReferenceToken;
      if( indirectObjectReferenceToken != null )
      {
        var indirectObject = validationContext.Document.ObjectFinder.GetIndirectObject( indirectObjectReferenceToken.Data );
        return ValidateContentStreamToken( resourceContext, indirectObject == null ? null : indirectObject.Data, rules, source, validationContext );
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
      {
        PdfAColorFamily colorFamily = PdfAColorFamily.None;
        foreach( IToken child in arrayToken.Data )
        {
          PdfAColorFamily childColorFamily = ValidateContentStreamToken( resourceContext, child, rules, source, validationContext );
          colorFamily = PdfAColorSpaceValidator.CombineColorFamily( colorFamily, childColorFamily, validationContext );
        }
        return colorFamily;
      }

      return PdfAColorFamily.None;
    }

    private static PdfAColorFamily ValidatePageExternalGraphicsStateResources( Page page, PdfAContentValidationRules rules, PdfStandardValidationContext context )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      bool evaluateTransparency = rules.HasFlag( PdfAContentValidationRules.AllowedTransparency );
      bool evaluateDeviceDependentRendering = rules.HasFlag( PdfAContentValidationRules.NoDeviceDependentRendering );

      // Neither graphics state check is enabled, so the page's graphics state resources are not
      // enumerated.
      if( !evaluateTransparency && !evaluateDeviceDependentRendering )
        return PdfAColorFamily.None;

      PdfAColorFamily colorFamily = PdfAColorFamily.None;

      // Each entry pairs a resource name with its graphics state; the name labels the error
      // message.
      foreach( var graphicsState in page.Document.ResourceRepository.GetExternalGraphicsStates( page.ObjectReference ) )
      {
        if( evaluateDeviceDependentRendering )
        {
          PdfARenderingRuleValidator.ValidateExternalGraphicsStateNoDeviceDependentRendering(
            graphicsState.Value,
            graphicsState.Key.Name,
            context );
        }

        if( evaluateTransparency )
        {
          PdfAColorFamily graphicsStateTransparencyColorFamily = PdfARenderingRuleValidator.ValidateExternalGraphicsStateAllowedTransparency( page.ObjectReference, graphicsState.Value, graphicsState.Key.Name, context );
          colorFamily = PdfAColorSpaceValidator.CombineColorFamily( colorFamily, graphicsStateTransparencyColorFamily, context );
        }
      }

      return colorFamily;
    }
  }
}
