namespace CymeTix 
{
   /// <summary>
   /// static class for build number
   /// </summary>
   public sealed class Versioning
   {   
      /// <summary>
      /// Public const strings are copied into every assembly that references them at compile time,
      /// so a changed value appears there only after those assemblies are rebuilt.
      /// </summary>
      public const string Company                                = "Example Corp.";
      public const string Product                                = "ElleLix common";
      public const string Copyright                              = "Copyright © 2020 Example Corp. All rights reserved.";
      public const string Trademark                              = "Refer to: https://legal.example/trademarks";
      
      public const string Configuration                          = "Release";
      
      public const string BuildNumber                            = "2500";
      public const string BuildMaintenanceNumber                 = "1957";
      
      public const string BldRevision                            = "1";
  
      private Versioning() {}  // don't create an instance of this class, its just for constants
   }  
}
