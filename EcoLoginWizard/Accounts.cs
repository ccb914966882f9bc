using System;
using System.Collections.Generic;
using System.Globalization;
using EcoLibrary;

namespace EcoLoginWizard
{
    /// <summary>
    /// ガンホーID とそのパスワード、含まれるアトラクションID の一覧です。
    /// </summary>
    internal class GungHoAccount
    {
        public GungHoAccount(string id)
        {
            ID = id;
            Password = "";
            EcoAccounts = new List<EcoAccount>();
        }

        public string ID { get; private set; }
        public string Password { get; set; }
        public List<EcoAccount> EcoAccounts { get; private set; }

        // コンボボックスには ID を表示します。
        public override string ToString()
        {
            return ID;
        }
    }

    /// <summary>
    /// アトラクションID（ECO のアカウント）です。ID が同じものは等しいとみなします。
    /// </summary>
    internal class EcoAccount
    {
        // idlist.txt の行（ID, 名前, ショップポイント, 有効期限の順、古い行は項目が少ない）から作成します。
        public EcoAccount(string[] fields)
        {
            ID = fields[0];
            Name = (fields.Length > 1) ? fields[1] : "";
            ShopPoints = (fields.Length > 2) ? fields[2] : "";
            NearestShopPointExpiration = (fields.Length > 3) ? fields[3] : "";
        }

        public EcoAccount(AttractionIdData data)
        {
            ID = data.ID;
            Name = data.Name;
            ShopPoints = data.ShopPoint;
            // 有効期限がないとき（読めなかったとき、期限の行がないとき）は空にします。
            // 一覧の欄に収まるよう、カルチャによらず yy/MM/dd で表します。
            var expiration = data.NearestShopPointExpiration;
            NearestShopPointExpiration = (expiration == DateTime.MinValue || expiration == DateTime.MaxValue)
                ? "" : expiration.ToString("yy/MM/dd", CultureInfo.InvariantCulture);
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public string ShopPoints { get; private set; }
        public string NearestShopPointExpiration { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as EcoAccount;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return (ID == null) ? 0 : ID.GetHashCode();
        }
    }
}
