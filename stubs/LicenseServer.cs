// スタブ: ライセンスサーバーの代わり。どのライセンスキーも認めない。
namespace TransMovie
{
    public static class LicenseServer
    {
        //
        // ライセンスキーの認証（常に拒否）
        //
        public static bool Authenticate(string licenseKey)
        {
            return false;
        }
    }
}
