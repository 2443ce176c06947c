/*
 * Finds free TCP ports by trying to bind a socket to a port on all IPv4 addresses, drawing random
 * candidates until one binds.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace RalviLor{
	/// <summary>
	/// 端口查询
	/// </summary>
	public static class Port{
		/// <summary>
		/// 端口是否可用
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		public static bool IsAvaliable(int port){
			Socket listener = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.IP);
			bool result = false;
			try{
				// A successful bind means the port is unused, and the socket is closed either way.
				listener.Bind(new IPEndPoint(IPAddress.Any,port));
				result = true;
			} catch{
				result = false;
			} finally{
				listener.Close();
			}

			return result;
		}

		/// <summary>
		/// 查询一个未使用的端口
		/// </summary>
		/// <returns></returns>
		public static int Next(){
			return Next(1024,65535);
		}

		/// <summary>
		/// 从min到max中查询一个未使用的端口
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int Next(int min,int max){
            Random r = new Random();
			// The upper bound is exclusive, so Next() draws from 1024 to 65534, with no limit on
			// the number of tries.
			int port = r.Next(min,max);
			while (!IsAvaliable(port)){
				port = r.Next(min,max);
			}

			return port;
		}
	}
}
