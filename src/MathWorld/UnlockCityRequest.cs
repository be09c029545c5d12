using System.Collections.Generic;
using Common.Const;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// Unlocks the city on the server; the dresses it brings are given once and marked new.
    /// </summary>
    public class UnlockCityRequest : MathWorldRequest
    {
        public UnlockCityRequest(string cityId, List<MathWorldDressData> unlockDressData, Callback<NetResultData> onResult) : base(NetCmd.MathUnlockCity, onResult)
        {
            Form["city_id"] = cityId;
            Form["dress"] = string.Join(",", unlockDressData.ConvertAll(d => d.Type + ":" + d.Id));
        }
    }
}
