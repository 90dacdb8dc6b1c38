/// <summary>
/// The game's own namespaces that files import. Most hold nothing the files use; BriterenDefine
/// holds the banner type.
/// </summary>
namespace BriterenDefine {
  /// <summary>
  /// Banner screen type: BANNER_TYPE_1 is the landscape list, BANNER_TYPE_2 the portrait one.
  /// </summary>
  public enum TITLE_BANNER_TYPE {
    BANNER_TYPE_1 = 0,
    BANNER_TYPE_2 = 1,
  }
}

namespace Battle {}
namespace BriterenCommonData {}
namespace BriterenParticle {}
namespace CommonStatusRecvResultStruct {}
namespace GameDataEnums {}
namespace GoeAssetBundle {}
namespace GoeResultBefore {}
namespace GoeUnityTypeEx {}
namespace MainRecvResultStruct {}
namespace MoveData {}
namespace nsBriterenUtilityEx {}
namespace PlayerData {}
namespace POPUP {}
namespace ZenviTiaUtil {}
