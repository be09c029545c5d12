/*
 * Asks for one city's lands and, on success, replaces that city's whole cached archive in
 * ProxyMathWorld.
 */
using System.Collections;
using Common.Const;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// Fetches the city's saved lands.
    /// </summary>
    public class GetCityArchiveRequest : MathWorldRequest
    {
        private readonly string _cityId;

        public GetCityArchiveRequest(string cityId, Callback<NetResultData> onResult) : base(NetCmd.MathCityArchive, onResult)
        {
            _cityId = cityId;
            Form["city_id"] = cityId;
        }

        public override void OnSuccess(Hashtable data)
        {
            // A reply with no lands list gives null here, and CityArchive skips null, so the city
            // gets an empty archive.
            ProxyMathWorld.Instance.SetCityArchive(_cityId, new CityArchive(data["lands"] as ArrayList));
        }
    }
}
