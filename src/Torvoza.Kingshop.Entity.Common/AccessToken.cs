namespace Torvoza.Kingshop.Entity.Common
{
    /// <summary>
    /// 中台的访问令牌
    /// </summary>
    public class AccessToken
    {
    }
}
