/// <summary>
/// ALL is the tutorial map's table index, the same map the tutorial's EnterBattle step joins.
/// </summary>
public enum AssetIndex
{
    ALL = 10,
}

/// <summary>
/// Matches TablePassive.ConsumeType: 1 stat points, 2 gold.
/// </summary>
public enum UseConsumeType
{
    UCT_STATUS_POINT = 1,
    UCT_GOLD = 2,
}

namespace MnLib { }
namespace Mn { }
namespace SCPacket { }
namespace Net.Syleren.Protocol.Share { }
namespace UserInterface.Table { }
