using System.Windows.Forms ;
using System.IO.Ports ;
using System.Text ;
using System.IO ;
using System.Globalization ;
using DrareNo ;

namespace DrareNo
{
	public static class S19Toolkit
	{
		#region Delegates
		/// <summary>
		/// Un délégate utilisé comme prototype des fonctions écrivant un s19 dans un support
		/// </summary>
		public delegate bool S19Processor (object userObject, int recType, uint addr, byte[] data) ;
		
		/// <summary>
		/// Un délégate utilisé comme prototype des fonctions gérant l'état d'avancement du transfert d'un fichier
		/// </summary>
		public delegate void UpgradeProgress (string status, float percent) ;
		#endregion
		
		/// <summary>
		/// Les enregistrements S19 doivent avoir un certain format. 
		/// Cette méthode accepte un tableau de chaine de caractère contenant un s19 en entrée
		/// Pour chaque enregistrement, elle l'analyse et appelle la fonction de callback. 
		/// La fonction de callback a la signature suivante :
		/// public static bool S19Processor(object userObject, int recType, uint addr, byte[] data)
		/// userObject : est juste passé à l'appel pour identifier qui appelle (il peut être nul)
		/// recType = 0 : type d'enregistrement S0 (en-tête, addr = 0 et data = null)
		///           = 1 : type d'enregistrement S1 (type dont le contenu doit être formatté dans un support)
		/// addr : adresse contenue ce dans l'enregistrement
		/// data : tableau de donnés contenu dans l'enregistrement
		/// S9 (fin de fichier) ne donne pas lieu à un appel de callback, seulement à la mise à jour de l'avancement
		///
		/// Un fonction de callback renvoie un booleen, pour indiquer à la fonction appelante si elle doit continuer ou non
		/// </summary>
		/// <param name="userObject">Definit par l'utilisateur, sera passé à la callback</param>
		/// <param name="records">Un tableau de chaine de caractère fournissant un fichier S19</param>
		/// <param name="proc">la fonction de callback</param>
		/// <param name="update">la fonction d'avancement (peut être nulle)</param>
		/// <returns>true si les enregistrements sont valides, false sinon</returns>
		public static bool WriteS19 (object userObject, string[] records, S19Processor proc, UpgradeProgress update)
		{
			// The index starts at 1, so the last record gives a progress of exactly 1.0. An empty
			// array returns true without calling anything.
			int index = 0 ;
			foreach (string record in records)
			{
				index++ ;
				// Calcul du pourcentage d'avancement du flashage comparé au nombre d'enregistrement (lignes du fichier)
				float percent = (float) index / (float) records.Length ;

				// Every record needs at least four characters, or Substring throws. The byte count
				// is parsed for every type but only used for S1.
				string rectype = record.Substring (0, 2) ;
				string stbytecount = record.Substring (2, 2) ;
				int bytecount = int.Parse (stbytecount, System.Globalization.NumberStyles.HexNumber) ;
				
				switch (rectype)
				{
					case "S0":
						if (!proc (userObject, 0, 0, null))
							return false ;
						break ;

					case "S1":
						string straddr = record.Substring (4, 4) ;
						uint addr = uint.Parse (straddr, System.Globalization.NumberStyles.HexNumber) ;
						// The byte count covers 2 address bytes, the data and 1 checksum byte, so
						// there are count-3 data bytes, which is 2*count-6 hex characters. For
						// example, count 0x13 (19) gives 16 data bytes. The checksum is verified
						// before the data is passed on.
						string dataHex = record.Substring (8, 2 * bytecount - 6) ;
						string checksumHex = record.Substring (record.Length - 2,2) ;
					
						byte[] data = new byte[dataHex.Length / 2] ;
						for (int i = 0; i < data.Length; i++)
							data[i] = byte.Parse (dataHex.Substring (2 * i, 2), System.Globalization.NumberStyles.HexNumber) ;

						byte sum = (byte) (bytecount + addr + (addr >> 8)) ;
						foreach (byte b in data)
							sum += b ;
						if ((byte) ~sum != byte.Parse (checksumHex, System.Globalization.NumberStyles.HexNumber))
							return false ;

						if (update != null)
							update (null, percent) ;
						
						if (!proc (userObject, 1, addr, data))
							return false ;
						break ;
						
					case "S9":
						if (update != null)
							update (null, 1f) ;
						break ;
						
					default:
						// Any record type other than S0, S1 or S9 (S2, S3, S5 and so on) rejects
						// the whole file, even after earlier records have already been passed to
						// proc.
						return false ;
				}
				
			}
			
			return true ;
		}
		
		public static string S19FileDialog ()
		{
			using (OpenFileDialog openFileDialogueS19 = new OpenFileDialog ())
			{
				string executedDirectory = System.IO.Path.GetDirectoryName (Application.ExecutablePath);
				openFileDialogueS19.InitialDirectory = executedDirectory ;
				openFileDialogueS19.Filter = "S19 files (*.s19)|*.s19|All files (*.*)|*.*" ;
				openFileDialogueS19.FilterIndex = 1 ;
				
				if (openFileDialogueS19.ShowDialog () == DialogResult.OK)
				{
					return openFileDialogueS19.FileName ;
				}
				
				return null ;
			}
		}
		
		/// <summary>
		/// La fonction forme une chaine de caractere s19 à partir des données en entrée
		/// La chaine est formée conformément aux specs S19
		/// </summary>
		/// <param name="recType">S1 = 1 ; S9 = 9 ; S5 = 5 </param>
		/// <param name="addr">Une adresse sur 32 bits</param>
		/// <param name="data">Un tableau d'octets</param>
		/// <returns>Une chaine de caractere respectant le format s19</returns>		
		public static string S19Record (int recType, uint addr, byte[]data)
		{
			// Only a 16-bit address is written, so this fits the S1 and S9 layout whatever recType
			// says. A null data argument throws.
			StringBuilder sb = new StringBuilder ();
			byte checksum = 0 ;
			
			sb.Append ("S");
			sb.AppendFormat ("{0:0}", recType) ;
			
			// The length is 2 address bytes plus the data plus 1 checksum byte. It wraps past 252
			// data bytes because of the byte cast.
			byte length = (byte) (3 + data.Length) ;
			sb.AppendFormat ("{0:X2}", length) ;
			checksum += length ;
			
			sb.AppendFormat ("{0:X4}", addr) ;
			checksum += (byte) addr ;
			checksum += (byte) (addr >> 8) ;
			
			foreach (byte b in data)
			{
				sb.AppendFormat ("{0:X2}", b);
				checksum += b ;
			}
			
			// The checksum is the ones' complement of the low byte of the sum of length, address
			// and data. For example, a sum of 0x13 gives 0xEC.
			sb.AppendFormat ("{0:X2}", (byte) ~checksum);
			
			
			return sb.ToString () ;
		}
	}
}
