using System.Resources;


namespace CymeTix
{
   /// <summary>
   /// static class for build number
   /// </summary>
   internal sealed class ComponentVersioning
   {   
      /// <summary>
      /// Const values are compiled into each referencing assembly, so those must be rebuilt after a
      /// change.
      /// </summary>
      public const string ComponentVersion             = "0012";
      public const string ComponentMaintenanceVersion  = "0000";
      public const string ComponentName                = "ThemeColorProvider";
      
      // don't create an instance of this class, its just for constants
      private ComponentVersioning(){}
   }
}
