/*
 * Checks an FTP activity's settings when the workflow is validated and adds errors or warnings to
 * the collection returned by the base validator. The Hostname, Username and Port checks are
 * skipped when the property is bound. The proxy checks run only when UseProxyClient is set
 * directly or through a binding that can be evaluated. Any exception thrown during those proxy
 * checks becomes a not-set error for ProxyClientConfiguration.
 */
using System;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

using Xceed.Wf.Ftp.Proxy;

namespace Xceed.Wf.Ftp
{
  internal abstract class AbstractFtpQuickActivityValidator :
        ActivityValidator
  {
    #region Validate Public Methods

    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      // A direct cast throws for any other type; a null obj passes the cast and skips every check
      // below.
      var activity = ( AbstractFtpQuickActivity )obj;

      var baseErrors = base.Validate( manager, obj );

      // An activity with no Parent gets only the base validator's errors.
      if( ( activity != null ) && ( activity.Parent != null ) )
      {
        var hostnameBind = activity.GetBinding( AbstractFtpQuickActivity.HostnameProperty );
        var usernameBind = activity.GetBinding( AbstractFtpQuickActivity.UsernameProperty );
        var useProxyClientBind = activity.GetBinding( AbstractFtpQuickActivity.UseProxyClientProperty );
        var portBind = activity.GetBinding( AbstractFtpQuickActivity.PortProperty );

        if( string.IsNullOrEmpty( activity.Hostname ) && ( hostnameBind == null ) )
        {
          baseErrors.Add( ValidationError.GetNotSetValidationError( AbstractFtpQuickActivity.HostnameProperty.Name ) );
        }

        // An empty user name is reported as a warning that an anonymous connection will be used, unless the user name is bound.
        if( string.IsNullOrEmpty( activity.Username ) && ( usernameBind == null ) )
        {
          string propertyName = AbstractFtpQuickActivity.UsernameProperty.Name;
          var propertyInformationMsgBuilder = new StringBuilder();
          propertyInformationMsgBuilder.Append( "Property " );
          propertyInformationMsgBuilder.Append( propertyName );
          propertyInformationMsgBuilder.Append( " wasn't set or bound, anonymous connection will be used" );
          // The ValidationError arguments are the text, error number 1, true to mark it as a
          // warning, and the property name.
          baseErrors.Add( new ValidationError( propertyInformationMsgBuilder.ToString(), 1, true, propertyName ) );
        }
        try
        {
          ActivityBind useProxyClientBinding = activity.GetBinding( AbstractFtpQuickActivity.UseProxyClientProperty );
          bool useProxyClient = false;
          if( useProxyClientBinding != null )
          {
            // A binding that cannot be evaluated at design time is ignored and treated as false.
            try
            {
              useProxyClient = ( bool )useProxyClientBinding.GetRuntimeValue( activity );
            }
            catch( Exception )
            {
            }
          }

          if( activity.UseProxyClient || useProxyClient )
          {
            ProxyClientConfiguration proxyClientConfiguration = null;
            var proxyClientBind = activity.GetBinding( AbstractFtpQuickActivity.ProxyClientConfigurationProperty );
            if( proxyClientBind != null )
            {
              // As in Execute, a bound configuration takes priority over the property value.
              proxyClientConfiguration = ( ProxyClientConfiguration )proxyClientBind.GetRuntimeValue( activity );
            }
            else
            {
              proxyClientConfiguration = activity.ProxyClientConfiguration;
            }

            if( proxyClientConfiguration != null )
            {
              if( string.IsNullOrEmpty( proxyClientConfiguration.Hostname ) )
              {
                baseErrors.Add( ValidationError.GetNotSetValidationError( AbstractFtpQuickActivity.ProxyClientConfigurationProperty.Name ) );
              }
            }
            else
            {
              baseErrors.Add( ValidationError.GetNotSetValidationError( AbstractFtpQuickActivity.ProxyClientConfigurationProperty.Name ) );
            }

            // For example, a proxy Port of -1 adds "-1 is an invalid value for Port property of
            // ProxyClientConfiguration" as an error.
            if( proxyClientConfiguration != null && ( proxyClientConfiguration.Port < 0 || proxyClientConfiguration.Port > 65535 ) )
            {
              var errorMessageBuilder = new StringBuilder();
              string propertyName = AbstractFtpQuickActivity.ProxyClientConfigurationProperty.Name;
              errorMessageBuilder.Append( proxyClientConfiguration.Port );
              errorMessageBuilder.Append( " is an invalid value for Port property of " );
              errorMessageBuilder.Append( propertyName );
              baseErrors.Add( new ValidationError( errorMessageBuilder.ToString(), 1, false, propertyName ) );
            }
          }
        }
        catch
        {
          // Any failure while resolving or inspecting the proxy configuration is reported as that
          // configuration being unset.
          baseErrors.Add( ValidationError.GetNotSetValidationError( AbstractFtpQuickActivity.ProxyClientConfigurationProperty.Name ) );
        }

        if( activity.Port < 0 || activity.Port > 65535 )
        {
          // A bound Port is not range-checked here; only a directly set Port such as 70000
          // produces "70000 is an invalid value for property Port".
          if( portBind == null )
          {
            var errorMessageBuilder = new StringBuilder();
            string propertyName = AbstractFtpQuickActivity.PortProperty.Name;
            errorMessageBuilder.Append( activity.Port );
            errorMessageBuilder.Append( " is an invalid value for property " );
            errorMessageBuilder.Append( propertyName );
            baseErrors.Add( new ValidationError( errorMessageBuilder.ToString(), 1, false, propertyName ) );
          }
        }
      }

      return baseErrors;
    }

    #endregion
  }
}
