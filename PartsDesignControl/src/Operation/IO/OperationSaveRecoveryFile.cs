/*
 * Writes the current drawing to a file as RSA-encrypted bytes. Execute serializes the world to
 * version 3 XPL through OperationWriteXPLArray into a ByteBucket. It then encrypts that buffer
 * with the embedded public key and writes the ciphertext blocks back to back to the path in
 * args[0], replacing any existing file.
 */
using PartsDesignControl.IO;
using System.Security.Cryptography;

namespace PartsDesignControl.Operation.IO
{
    public class OperationSaveRecoveryFile : Operation
    {
        /// <summary>
        /// Holds only a public key, in the XML form that FromXmlString reads, so it can encrypt but
        /// not decrypt.
        /// </summary>
        private string publicKey = "<RSAKeyValue><Modulus>yu1yNuQTQGlnzCiMlDXHdjqMlKvPAZiGmEuml7Oh4Xp7nsoF4JwWyMFLGQjP4iN1SEz+bsm+" +
                                   "23me2OdC/4z7VYGFqzJujlHnx96MLFV/URgQva2C9BJvO0QyhTraEV8JgbG4Bicml3FOR5zQcyrmQ3cU7CN5PpQM4EdY5uksMFU=</Modulus>" +
                                   "<Exponent>AQAB</Exponent></RSAKeyValue>";


        public OperationSaveRecoveryFile() : base()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationSaveRecoveryFile();
        }

        public override string GetName()
        {
            return "Save Recovery File";
        }

        public override OperationType Execute(params object[] args)
        {
            var byteBucket = new ByteBucket();
            OperationWriteXPLArray xplArrayWriter = new OperationWriteXPLArray();
            xplArrayWriter.Initialize(GetMouse(), GetSettings(), GetWorld());
            xplArrayWriter.Execute(byteBucket);
            byte[] plainBytes = byteBucket.Data;

            string file = (string)args[0];

            byte[] cipherBytes;
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(publicKey);
            // ExportParameters(false) takes only the public parts; passing false for padding
            // selects PKCS#1 v1.5 rather than OAEP.
            cipherBytes = RSAEncrypt(plainBytes, provider.ExportParameters(false), false);

            BinaryWriter w = new BinaryWriter(new FileStream(file, FileMode.Create));
            w.Write(cipherBytes, 0, cipherBytes.Length);
            w.Close();

            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// RSA encrypt the bytes in plainBytes, and return the encrypted result in a byte array
        /// </summary>
        /// <param name="dataToEncrypt">Data we will encrypt</param>
        /// <param name="RSAKeyInfo">key to encrypt with</param>
        /// <param name="DoOAEPPadding">use OAEP or not when encrypting</param>
        /// <returns>encrypted bytes</returns>
        private byte[] RSAEncrypt(byte[] dataToEncrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            MemoryStream retval = new MemoryStream();
            MemoryStream bits = new MemoryStream(dataToEncrypt);

            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(RSAKeyInfo);

            // Input is cut into 58-byte pieces and each piece becomes one RSA block: 130 bytes of
            // input give reads of 58, 58 and 14, and so three blocks.
            byte[] buffer = new Byte[58];

            while (bits.Read(buffer, 0, 58) > 0)
            {

                byte[] chunk = RSA.Encrypt(buffer, DoOAEPPadding);
                retval.Write(chunk, 0, chunk.Length);
            }

            // Rewind before copying the accumulated blocks into the returned array.
            retval.Position = 0;
            byte[] res = new byte[retval.Length];
            retval.Read(res, 0, (int)retval.Length);

            return res;
        }//end RSAEncrypt
    }
}
