using Common.Const;

namespace MathWorld
{
    /// <summary>
    /// Takes the dress's new tag off on the server. No one waits for the reply.
    /// </summary>
    public class RemoveDressNewTagRequest : MathWorldRequest
    {
        public RemoveDressNewTagRequest(LandDressType type, string dressId) : base(NetCmd.MathRemoveNewTag, null)
        {
            Form["type"] = type.ToString();
            Form["id"] = dressId;
        }
    }
}
