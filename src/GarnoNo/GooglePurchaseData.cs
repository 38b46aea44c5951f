using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Purchasing;

namespace GarnoNo
{
    /// <summary>
    /// Google's purchase data read out of a product's receipt: the store's JSON, whose "Payload" is a
    /// JSON string whose "json" is Google's purchase JSON string. A null or unreadable receipt gives
    /// empty fields.
    /// </summary>
    public class GooglePurchaseData
    {
        public GooglePurchaseJson json = new GooglePurchaseJson();

        [Serializable]
        public class GooglePurchaseJson
        {
            public string autoRenewing = "";
            public string orderId = "";
            public string packageName = "";
            public string productId = "";
            public string purchaseTime = "";
            public string purchaseState = "";
        }

        public GooglePurchaseData(string receipt)
        {
            var payload = Inner(MiniJson.JsonDecode(receipt) as Dictionary<string, object>, "Payload");
            var data = Inner(payload, "json");
            if (data == null)
            {
                return;
            }
            json.autoRenewing = Field(data, "autoRenewing");
            json.orderId = Field(data, "orderId");
            json.packageName = Field(data, "packageName");
            json.productId = Field(data, "productId");
            json.purchaseTime = Field(data, "purchaseTime");
            json.purchaseState = Field(data, "purchaseState");
        }

        /// <summary>The object held as a JSON string under key, or null.</summary>
        private static Dictionary<string, object> Inner(Dictionary<string, object> outer, string key)
        {
            object text;
            if (outer == null || !outer.TryGetValue(key, out text))
            {
                return null;
            }
            return MiniJson.JsonDecode(text as string) as Dictionary<string, object>;
        }

        /// <summary>The value as the JSON wrote it: true gives "true", a number its digits; missing gives "".</summary>
        private static string Field(Dictionary<string, object> data, string key)
        {
            object value;
            if (!data.TryGetValue(key, out value) || value == null)
            {
                return "";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
