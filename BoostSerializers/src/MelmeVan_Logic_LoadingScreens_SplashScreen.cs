/*
 * Supplies the type names and a fresh SplashScreen. Serialize hands off to the SerializeInner this
 * class inherits, and no reading code is overridden here.
 */
using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.LoadingScreens;

namespace BoostSerializers{
public class MelmeVan_Logic_LoadingScreens_SplashScreen : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.LoadingScreens.SplashScreen";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "SplashScreen";
    }
  }
  
  public override object CreateInstance ()
  {
    return new SplashScreen ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
}
}
