using Common.Const;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// Fetches the user's dress counts and new tags.
    /// </summary>
    public class GetDressAssetRequest : MathWorldRequest
    {
        public GetDressAssetRequest(Callback<NetResultData> onResult) : base(NetCmd.MathDressAsset, onResult)
        {
        }
    }
}
