/*
 * Runs JScript source text at runtime in a VsaEngine that each instance builds once and caches.
 * Evaluate gets the engine through the explicit INeedEngine interface. On first use that interface
 * creates the engine with references to the assemblies that hold int, Brush, Window and Point,
 * then imports System, System.Diagnostics and the WPF namespaces. Evaluate pushes a stack frame
 * describing its four locals, copies its arguments into that frame, evaluates, and pops the frame.
 * The engine field is not serialized, so a deserialized instance rebuilds its engine when it is
 * next needed.
 */
using System;
using Microsoft.JScript.Vsa;
using Microsoft.JScript;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  [Serializable]
  sealed class ExpressionEvaluator : INeedEngine
  {
    #region CONSTRUCTORS
    public ExpressionEvaluator()
      : base()
    {
    }
    #endregion

    #region PUBLIC METHODS
    [JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
    public object Evaluate( string expression, object[] values, bool unrestricted )
    {
      // Each slot index here must match the localVars index written below, since both describe the
      // same frame.
      JSLocalField[] fieldInfos = new JSLocalField[] 
      {
        new JSLocalField( "expression", typeof( System.String ).TypeHandle, 0 ),
        new JSLocalField( "values", typeof( System.Object[] ).TypeHandle, 1 ),
        new JSLocalField( "unrestricted", typeof( System.Boolean ).TypeHandle, 2 ),
        new JSLocalField( "return value", typeof( System.Object ).TypeHandle, 3 )
      };

      VsaEngine engine = ( this as INeedEngine ).GetEngine();
      Microsoft.JScript.StackFrame.PushStackFrameForMethod( this, fieldInfos, engine );

      object returnValue = null;
      try
      {
        // The frame pushed just above is now at the top of the engine's script object stack, so
        // its localVars array takes the arguments.
        object[] localVars = ( ( Microsoft.JScript.StackFrame )engine.ScriptObjectStackTop() ).localVars;
        localVars[ 0 ] = expression;
        localVars[ 1 ] = values;
        localVars[ 2 ] = unrestricted;
        localVars[ 3 ] = returnValue;
        // A true unrestricted flag passes "unsafe" as the evaluation option, and false passes an
        // empty string; values reaches the script only as a frame local.
        returnValue = Microsoft.JScript.Eval.JScriptEvaluate( expression, unrestricted ? "unsafe" : "", engine );
        localVars[ 3 ] = returnValue;
      }
      finally
      {
        // Popping in finally keeps the engine's stack balanced even when evaluation throws, so
        // later calls start from the same state.
        engine.PopScriptObject();
      }

      return returnValue;
    }
    #endregion

    #region PRIVATE METHODS
    private static void SetImportDirectives( VsaEngine engine )
    {
      Import.JScriptImport( "System", engine );
      Import.JScriptImport( "System.Diagnostics", engine );
      Import.JScriptImport( "System.Windows", engine );
      Import.JScriptImport( "System.Windows.Controls", engine );
      Import.JScriptImport( "System.Windows.Data", engine );
      Import.JScriptImport( "System.Windows.Documents", engine );
      Import.JScriptImport( "System.Windows.Input", engine );
      Import.JScriptImport( "System.Windows.Markup", engine );
      Import.JScriptImport( "System.Windows.Media", engine );
      Import.JScriptImport( "System.Windows.Media.Animation", engine );
      Import.JScriptImport( "System.Windows.Media.Effects", engine );
      Import.JScriptImport( "System.Windows.Media.Imaging", engine );
      Import.JScriptImport( "System.Windows.Media.Media3D", engine );
      Import.JScriptImport( "System.Windows.Media.TextFormatting", engine );
      Import.JScriptImport( "System.Windows.Navigation", engine );
      Import.JScriptImport( "System.Windows.Shapes", engine );
      Import.JScriptImport( "System.Windows.Threading", engine );
    }
    #endregion

    #region INeedEngine Members
    [NonSerialized]
    VsaEngine _vsaEngine;

    VsaEngine INeedEngine.GetEngine()
    {
      // The engine is built only when none is set, whether this is the first call, after
      // deserialization, or after SetEngine stored null.
      if( this._vsaEngine == null )
      {
        // Distinct drops an assembly that more than one of the listed types resolve to, so each
        // name is passed once.
        string [] referencedAssemblies = ( from assembly in GetReferencedAssemblies().Distinct() 
                                           select assembly.FullName ).ToArray();
            
        var result = VsaEngine.CreateEngineAndGetGlobalScopeWithType( true, referencedAssemblies, typeof( ExpressionEvaluator ).TypeHandle );
        this._vsaEngine = result.engine;

        // Imports are applied only to an engine created here; an engine supplied through SetEngine
        // is used as given.
        SetImportDirectives( this._vsaEngine );
      }
      return this._vsaEngine;
    }

    void INeedEngine.SetEngine( VsaEngine engine )
    {
      this._vsaEngine = engine;
    }

    private static IEnumerable<Assembly> GetReferencedAssemblies()
    {
      yield return typeof( int ).Assembly;
      yield return typeof( Brush ).Assembly;
      yield return typeof( System.Windows.Window ).Assembly;
      yield return typeof( System.Windows.Point ).Assembly;
    }
    #endregion
  }
}
