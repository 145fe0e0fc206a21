/*
 * STAND-IN for the maker's Blendables reflection helpers (Xceed.Wpf.Blendables.Utils.ReflectionHelper), not
 * among the parts: finds non-public members and reads, writes or invokes them. A member that was not found
 * (null) is skipped and reported by a false result; an exception thrown by an invoked member is rethrown as is.
 */
using System;
using System.Reflection;

namespace Xceed.Wpf.Blendables.Utils
{
  public static class ReflectionHelper
  {
    private const BindingFlags NonPublicFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static MethodInfo GetNonPublicMethod( Type type, string name )
    {
      return type.GetMethod( name, NonPublicFlags );
    }

    public static MemberInfo GetNonPublicMember( Type type, MemberTypes memberType, string name )
    {
      MemberInfo[] members = type.GetMember( name, memberType, NonPublicFlags );
      return ( members.Length > 0 ) ? members[ 0 ] : null;
    }

    public static bool GetValueOfNonPublicMember( MemberInfo member, object target, out object value )
    {
      value = null;

      if( member is FieldInfo )
        value = ( ( FieldInfo )member ).GetValue( target );
      else if( member is PropertyInfo )
        value = ( ( PropertyInfo )member ).GetValue( target, null );
      else
        return false;

      return true;
    }

    public static bool SetValueOfNonPublicMember( MemberInfo member, object target, object value )
    {
      if( member is FieldInfo )
        ( ( FieldInfo )member ).SetValue( target, value );
      else if( member is PropertyInfo )
        ( ( PropertyInfo )member ).SetValue( target, value, null );
      else
        return false;

      return true;
    }

    public static bool InvokeNonPublicMethod( MethodInfo method, object target, object[] args )
    {
      if( method == null )
        return false;

      try
      {
        method.Invoke( target, args );
      }
      catch( TargetInvocationException e )
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
      }
      return true;
    }
  }
}
