/// <summary>
/// The game's own namespaces that files import. Most hold nothing the files use; BriterenDefine
/// holds the banner type and Goe the job IDs of the NPC weapon achievements.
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

namespace Goe {
  /// <summary>
  /// NPC job IDs; each job's two weapon items are 80{id}5100 and 80{id}5200.
  /// </summary>
  public enum Job {
    Fighter = 1,
    Knight  = 2,
    Priest  = 3,
    Cleric  = 4,
    Wizard  = 5,
    Hunter  = 6,
    WiseMan = 10,
    Hero    = 11,
    Ninja   = 20,
    Siren   = 22,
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
