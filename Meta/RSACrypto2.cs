using System.Security.Cryptography;
using System.IO;

namespace Meta
{
	/// <summary>
	/// Rsa 的摘要说明。
	/// </summary>
	public class RSACrypto2{
		/// <summary>
		/// 从容器中获取密钥
		/// </summary>
		/// <param name="containerName"></param>
		/// <param name="privatekey"></param>
		/// <returns></returns>
		static public string GetKeyFromContainer(string containerName,bool privatekey){
			CspParameters cspParam;
			cspParam = new CspParameters();
			cspParam.KeyContainerName=containerName;
			RSACryptoServiceProvider csp=new RSACryptoServiceProvider(cspParam);
			return TypeParse.BytesToString(csp.ExportCspBlob(privatekey));
		}

		/// <summary>
		/// 创建签名
		/// </summary>
		/// <param name="privateKey"></param>
		/// <param name="buffer"></param>
		/// <returns></returns>
		static public byte[] CreateSignature(string privateKey,byte[] buffer){
			byte[] shahash;

			//Create SHA256 hash
			SHA256Managed shaProvider = new SHA256Managed();
			shahash = shaProvider.ComputeHash(buffer);

			//Create signature based on hash.
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            

			//Import RSA private key.
			rsa.ImportCspBlob(TypeParse.HexToBytes(privateKey));

			//Provide hash and signature properties.
			RSAPKCS1SignatureFormatter rsaFormatter = new RSAPKCS1SignatureFormatter(rsa);
			rsaFormatter.SetHashAlgorithm("SHA256");

			return rsaFormatter.CreateSignature(shahash);
		}

		/// <summary>
		/// 验证签证
		/// </summary>
		/// <param name="publicKey"></param>
		/// <param name="buffer"></param>
		/// <param name="signedHashValue"></param>
		/// <returns></returns>
		static public bool VerifySignature(string publicKey, byte[] buffer, byte[] signedHashValue){
			byte[] shahash;

			//Create SHA256 hash
			SHA256Managed shaProvider = new SHA256Managed();
			shahash = shaProvider.ComputeHash(buffer);

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

			//Import RSA public key.
			rsa.ImportCspBlob(TypeParse.HexToBytes(publicKey));

			//Specify signature formatters.  For verification, only public key needed.
			RSAPKCS1SignatureDeformatter rsaDeformatter = new RSAPKCS1SignatureDeformatter(rsa);
			rsaDeformatter.SetHashAlgorithm("SHA256");

			return rsaDeformatter.VerifySignature(shahash, signedHashValue);
		}

		/// <summary>
		/// 创建签名
		/// </summary>
		/// <param name="privateKey"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		static public string CreateSignature(string privateKey,string fileName){
			if (!System.IO.File.Exists(fileName)) return "";
			
			System.IO.FileStream fs = System.IO.File.OpenRead(fileName);
			byte[] bs = new byte[fs.Length];
			fs.Read(bs,0,bs.Length);
			fs.Close();

			byte[] shv = CreateSignature(privateKey,bs);

			return TypeParse.BytesToString(shv);
		}

		/// <summary>
		/// 验证签证
		/// </summary>
		/// <param name="publicKey"></param>
		/// <param name="fileName"></param>
		/// <param name="signedHashValue"></param>
		/// <returns></returns>
		static public bool VerifySignature(string publicKey, string fileName, string signedHashValue){
			if (!System.IO.File.Exists(fileName)) return false;
			
			System.IO.FileStream fs = System.IO.File.OpenRead(fileName);
			byte[] bs = new byte[fs.Length];
			fs.Read(bs,0,bs.Length);
			fs.Close();

			byte[] shv = TypeParse.HexToBytes(signedHashValue);

			return VerifySignature(publicKey,bs,shv);
		}
	}
}
