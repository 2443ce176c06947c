/*
 * Stores and loads collect items through DataHelper under the "das" entity code. It also converts
 * between a CollectItem and its XML-serialized Collect form for import and export.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using System.Xml;
using System.Xml.Serialization;


namespace Meta.Plugin
{
    public class CollectAccess
    {
        public static readonly string EntityCode = "das";

        public static void Access(object o, ActionType ac)
        {
            DataHelper.Execute(EntityCode, o, ac);
        }

        public static List<object> GetCollects()
        {
            Query q = new Query(CollectAccess.EntityCode);
            // Sets PageIndex to -1, whereas the paged overload below sets a real page index and
            // page size.
            q.PageIndex = -1;
            ObjectSet list = DataHelper.GetList(q);
            return list.List;
        }

        public static ObjectSet GetCollects(int pageIndex, int pageSize)
        {
            Query q = new Query(CollectAccess.EntityCode);
            q.PageIndex = pageIndex;
            q.PageSize = pageSize;
            ObjectSet list = DataHelper.GetList(q);
            return list;
        }

        public static CollectItem GetCollect(int id)
        {
            return DataHelper.Get(EntityCode, id) as CollectItem;
        }


        #region 采集文件读取及生成

        public static CollectItem GetCollect(System.IO.Stream stream)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Collect));
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are refused and no external resolver is set, so a file containing a DOCTYPE
                // fails to load. That failure surfaces as an MException.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    Collect collect = serializer.Deserialize(reader) as Collect;
                    return new CollectItem(collect);
                }
            }
            catch (Exception ex)
            {
                throw new MException("读取采集文件失败：" + ex.Message, ex);
            }
            finally
            {
                // The stream is closed whether reading succeeds or fails, so the caller cannot
                // reuse it.
                stream.Close();
            }
        }

        public static System.IO.MemoryStream Export(CollectItem ci)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Collect));
                serializer.Serialize(stream, ci.CreateCollect());
                // After Serialize, the MemoryStream's position is at its end. A caller must seek
                // back to 0 before reading the exported XML.
                return stream;
            }
            catch (Exception ex)
            {
                throw new MException("生成采集文件失败：" + ex.Message, ex);
            }
        }

        #endregion
    }
}
