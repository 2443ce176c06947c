/*
 * Keeps a table from short names to remoting URLs and hands out proxies for them. Register must
 * run first: it loads the remoting settings from the application's configuration file and maps
 * each client entry's url attribute to a URL under rootUrl. It also adds the RemoteServer endpoint
 * and sets the flag that GetObject checks. Invoke sends every call through the RemoteServer proxy
 * and, on failure, surfaces the message left in the call context under "LastError".
 */
using System;
using Meta.Contents.Common;
using System.Collections.Specialized;

namespace Meta{
	/// <summary>
	/// RemoteClient 的摘要说明。
	/// </summary>
	public static class RemoteClient{
		static private NameValueCollection objUrls;//URL的结合
		static private bool logined;
		
		static RemoteClient(){
            logined = false;
			objUrls = new NameValueCollection();
		}

		static public void Register(string rootUrl){
			try{
				objUrls.Clear();
				System.Runtime.Remoting.RemotingConfiguration.Configure(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,false);//加载远程对象的配置文件

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();//配置文件的XML文档
				doc.Load(System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
				System.Xml.XmlNode node = doc.SelectSingleNode("/configuration/system.runtime.remoting/application/client");//客户端配置 节点
				if (node!=null){
					string fileName,key;

					foreach (System.Xml.XmlNode child in node.ChildNodes){
						fileName = child.Attributes["url"].Value;
						// For a url attribute "Orders.rem" and a rootUrl R, the key is "orders"
						// and the stored value is "R/Orders.rem".
						key = System.IO.Path.GetFileNameWithoutExtension(fileName);
						objUrls.Add(key.ToLower(),rootUrl+"/"+fileName);
					}
				}

				// The default NameValueCollection compares keys without regard to case, so this
				// mixed-case key still matches the lowercased lookup in GetObject.
				objUrls.Add("RemoteServer",rootUrl + "/RemoteServer.rem");
				logined = true;
			} catch ( Exception ex){
				throw ex;
			}
		}

		static public object Invoke(string typeKey,string method,params object[] args){
			IRemoteObject irmobj = GetObject();
			try{
				return irmobj.Invoke(typeKey,method,args);
			} catch (Exception ex){
				RemoteException rex = System.Runtime.Remoting.Messaging.CallContext.GetData("LastError") as RemoteException;
				if (rex != null){
					throw new MException(rex.Message);
				} else{
					throw ex;
				}
			}
		}

		static public Exception RemoteException{
			get{
				RemoteException rex = System.Runtime.Remoting.Messaging.CallContext.GetData("LastError") as RemoteException;
				return new ApplicationException((rex==null)?"未知错误！":rex.Message);
			}
		}

		static public IRemoteObject GetObject(){
			return GetObject(typeof(IRemoteObject),"RemoteServer") as IRemoteObject;
		}

		static public object GetObject(Type objType,string name){
			if (!logined) throw new ApplicationException("未登录");

			string url = objUrls[name.ToLower()];
			// An unregistered name gives null rather than an exception.
			if (string.IsNullOrEmpty(url)) return null;

			return Activator.GetObject(objType,url);
		}
	}
}
