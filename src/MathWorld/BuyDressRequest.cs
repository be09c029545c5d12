/*
 * Builds the buy-dress command's form from the dress row and a count; the reply then goes through
 * ProxyMathWorld like any other request.
 */
using Common.Const;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// Buys count of the dress with coins.
    /// </summary>
    public class BuyDressRequest : MathWorldRequest
    {
        public BuyDressRequest(MathWorldDressData dressData, Callback<NetResultData> onResult, int count) : base(NetCmd.MathBuyDress, onResult)
        {
            // ToString sends the enum name, for example "Roof", not its number.
            Form["type"] = dressData.Type.ToString();
            Form["id"] = dressData.Id;
            Form["count"] = count.ToString();
        }
    }
}
