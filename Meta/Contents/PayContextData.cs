/*
 * Keeps payment data per session in a Hashtable stored under "PAY_LOGS", created on first access.
 * It needs a current HttpContext with session state.
 */
using System.Collections;
using System.Web;

namespace Meta.Contents {
    public class PayContextData {
        private static string key = "PAY_LOGS";

        private static Hashtable Pays {
            get {
                Hashtable pays = (HttpContext.Current.Session[key] as Hashtable);
                if (pays == null) {
                    pays = new Hashtable();
                    HttpContext.Current.Session[key] = pays;
                }
                return pays;
            }
        }

        public static object Get(string no) {
            // An unknown number gives null, because the Hashtable indexer returns null.
            return Pays[no];
        }

        public static void Set(string no, object data) {
            // Removing the old entry first makes Set replace it; Hashtable.Add throws on a
            // duplicate key.
            if (Pays.ContainsKey(no)) {
                Pays.Remove(no);
            }
            Pays.Add(no, data);
        }
    }
}
