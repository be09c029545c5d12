using System.Collections;
using Common.Const;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// Saves a land of the city: the dresses placed on it leave the owned counts, the ones taken
    /// off come back.
    /// </summary>
    public class UploadLandRequest : MathWorldRequest
    {
        private readonly string _cityId;

        public UploadLandRequest(string cityId, LandArchive landArchive, Callback<NetResultData> onResult) : base(NetCmd.MathUploadLand, onResult)
        {
            _cityId = cityId;
            Form["city_id"] = cityId;
            Form["land"] = landArchive.ToHashtable().toJson();
        }

        public override void OnSuccess(Hashtable data)
        {
            ProxyMathWorld.Instance.SetLandArchive(_cityId, new LandArchive(data["land"] as Hashtable));
        }
    }
}
