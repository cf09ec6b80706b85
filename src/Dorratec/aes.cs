/*
 * Encrypts and decrypts byte arrays with Rijndael in CBC mode with PKCS7 padding, using a 256-bit
 * key and a 256-bit block taken as the UTF-8 bytes of two constant strings. Decrypt sets the same
 * parameters as Encrypt, so only data from Encrypt, with the constants unchanged, comes back. A
 * 256-bit block is a Rijndael option outside the AES standard, so standard AES implementations
 * cannot read the output.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Dorratec
{
    /// <summary>
    /// 暗号化
    /// </summary>
    public static class AES
    {

        /// <summary>
        /// Each string must encode to exactly 32 UTF-8 bytes to match the 256-bit block and key
        /// sizes; other lengths are rejected when the transform is created.
        /// </summary>
        private const string AesInitVector = "YOUR_AES_IV_32_CHARACTERS_HERE!!";
        private const string AesKey = "YOUR_AES_KEY_32_CHARACTERS_HERE!";
        private const int BlockSize = 256;	//ブロックサイズ
        private const int KeySize = 256;	//キーサイズ

        //==================================================
        // 暗号化
        //==================================================
        public static byte[] Encrypt( byte[] binData)
        {
		    var rijndael = new RijndaelManaged();

            //RijndaelManagedオブジェクト作成
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = KeySize;
            rijndael.BlockSize = BlockSize;

            byte[] initVec = new byte[0];
            byte[] encKey = new byte[0];
            encKey = Encoding.UTF8.GetBytes(AesKey);
            initVec = Encoding.UTF8.GetBytes(AesInitVector);

            // 共有鍵と初期化ベクトルを指定
            ICryptoTransform encryptor = rijndael.CreateEncryptor(encKey, initVec);

            MemoryStream mStream = new MemoryStream();
            //CyrptoStreamオブジェクトの作成
            CryptoStream ctStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write);
            //暗号化したいデータ
            var binDec = binData;
            //バイナリデータ暗号化を暗号ストリームに書き込む
            ctStream.Write(binDec, 0, binDec.Length);

            // Writes the final padded block; the output length is the next multiple of 32 above
            // the input length, so 10 bytes give 32 and 32 bytes give 64.
            ctStream.FlushFinalBlock();

            //暗号化したバイナリデータを復号ストリームから取り出す
            return mStream.ToArray();

        }
        

        //==================================================
        // 複合
        //==================================================
        public static byte[] Decrypt(byte[] binData)
        {
            RijndaelManaged rijndael = new RijndaelManaged();

            //前の暗号化と同様にRijndaelManagedオブジェクトを作成
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = KeySize;
            rijndael.BlockSize = BlockSize;
            byte[] initVec = new byte[0];
            byte[] encKey = new byte[0];
            encKey = Encoding.UTF8.GetBytes(AesKey);
            initVec = Encoding.UTF8.GetBytes(AesInitVector);

            //前と同様に暗号解除の鍵と初期化ベクトルを指定する
            ICryptoTransform decryptor = rijndael.CreateDecryptor(encKey, initVec);

            //暗号化した時と同じようにCryptoStreamオブジェクトを作成
            //暗号化するデータを渡すのではなく、読込、復元ストリームモードを指定する

            byte[] binDec = binData;

            //復号に必要なサイズのバイト配列
            byte[] binEn = new byte[binDec.Length];
            //データ渡し用のバイト配列
            MemoryStream mStream = new MemoryStream(binDec);
            CryptoStream ctStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Read);
            //暗号化されたデータを復号化する
            int nLength = 0;
            int nRead;
            // Read may return fewer bytes than asked, so the loop runs until it returns 0; a wrong
            // key or corrupted data makes the padding check fail and throws.
            while ((nRead = ctStream.Read(binEn, nLength, binEn.Length - nLength)) > 0)
            {
                nLength += nRead;
            }

            // The plaintext is shorter than the ciphertext by the padding: only the bytes read are
            // returned.
            System.Array.Resize(ref binEn, nLength);
            return binEn;
        }


      
    }
}
