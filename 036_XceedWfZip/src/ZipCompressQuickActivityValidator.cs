/*
 * Validates a compress activity that sits inside a workflow, adding its findings to the base
 * validator's errors. File filters must have at least one entry or be bound. When UseSfx is on,
 * either directly or through a binding that can be read during validation, the self-extractor
 * module path must name a file that exists. That path comes from the configuration value or, if
 * that is empty, from the configuration's binding.
 */
using System;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

using Xceed.Zip;

namespace Xceed.Wf.Zip
{
  internal class ZipCompressQuickActivityValidator : QuickActivityValidator
  {
    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      // A direct cast throws for an object of any other type, so the null check below only catches
      // a null argument.
      ZipCompressQuickActivity zipCompressQuickActivity = ( ZipCompressQuickActivity )obj;

      ValidationErrorCollection errors = base.Validate( manager, obj );

      if( zipCompressQuickActivity != null )
      {
        // An activity without a parent gets only the base errors.
        if( zipCompressQuickActivity.Parent != null )
        {
          ActivityBind useSfxBinding = zipCompressQuickActivity.GetBinding( ZipCompressQuickActivity.UseSfxProperty );
          ActivityBind fileFiltersBinding = zipCompressQuickActivity.GetBinding( AbstractQuickActivity.FileFiltersProperty );

          if( ( zipCompressQuickActivity.FileFilters == null || zipCompressQuickActivity.FileFilters.Length == 0 ) && fileFiltersBinding == null )
          {
            errors.Add( ValidationError.GetNotSetValidationError( AbstractQuickActivity.FileFiltersProperty.Name ) );
          }

          bool isUsingSfx = false;
          if( useSfxBinding != null )
          {
            // Reading a binding's runtime value can fail at design time. Any exception leaves
            // isUsingSfx false, so the module check then depends on UseSfx alone.
            try
            {
              isUsingSfx = ( bool )useSfxBinding.GetRuntimeValue( zipCompressQuickActivity );
            }
            catch( Exception )
            {
            }
          }

          if( zipCompressQuickActivity.UseSfx || isUsingSfx )
          {
            ActivityBind sfxConfigurationBinding = zipCompressQuickActivity.GetBinding( ZipCompressQuickActivity.SfxConfigurationProperty );

            string sourceModulePath =  string.Empty;
            // With an empty path and no binding, both errors are added: the not-set error here,
            // and the invalid-path error below, because File.Exists returns false for the empty
            // string.
            if( string.IsNullOrEmpty( zipCompressQuickActivity.SfxConfiguration.SourceModulePath ) )
            {
              if( sfxConfigurationBinding == null )
              {
                errors.Add( ValidationError.GetNotSetValidationError( "SourceModulePath" ) );
              }
              else
              {
                try
                {
                  // If the bound value cannot be read, sourceModulePath stays empty and the
                  // existence check below reports the path as invalid.
                  sourceModulePath = ( ( Sfx.SfxConfiguration )sfxConfigurationBinding.GetRuntimeValue( zipCompressQuickActivity ) ).SourceModulePath;
                }
                catch( Exception )
                {
                }
              }
            }
            else
            {
              sourceModulePath = zipCompressQuickActivity.SfxConfiguration.SourceModulePath;
            }

           if( !File.Exists( sourceModulePath ) )
           {
            // The arguments set error number 0, mark the entry as an error rather than a warning,
            // and tie it to SourceModulePath.
            System.Workflow.ComponentModel.Compiler.ValidationError sfxModuleValidationError = new System.Workflow.ComponentModel.Compiler.ValidationError( "The Sfx module path specified is not valid", 0, false, "SourceModulePath" );
            errors.Add( sfxModuleValidationError );
           }
          }
        }
      }

      return errors;
    }
  }
}
