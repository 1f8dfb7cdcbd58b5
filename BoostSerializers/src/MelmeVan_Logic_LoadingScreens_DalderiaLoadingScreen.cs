using Tomahawk.Serialization.SerialBoost;
using Tomahawk.Serialization.SerialBoost.Target;

using Tomahawk.Serialization.SerialBoost.IO;

using MelmeVan.Logic.LoadingScreens;

namespace BoostSerializers{
/// <summary>
/// Supplies the type names and a fresh DalderiaLoadingScreen. Serialize hands off to the
/// SerializeInner this class inherits.
/// </summary>
public class MelmeVan_Logic_LoadingScreens_DalderiaLoadingScreen : BoostSerializer
{
  
  public override string TypeName {
    get {
      return "MelmeVan.Logic.LoadingScreens.DalderiaLoadingScreen";
    }
  }
  
  public override string ShortTypeName {
    get {
      return "DalderiaLoadingScreen";
    }
  }
  
  public override object CreateInstance ()
  {
    return new DalderiaLoadingScreen ();
  }
  
  public override void Serialize (object obj2Serialize, EndianBinaryWriter writer)
  {
    SerializeInner (obj2Serialize, writer);
  } 
}
}
