// Stand-in for Aspose.Pdf.Forms signatures (PKCS7 from a .pfx file, ExternalSignature from an X509Certificate2):
// each yields a key and certificate chain and signs through BouncyCastle CMS (detached, SHA-256).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;
using PdfSharp.Pdf.Signatures;

namespace Aspose.Pdf.Forms
{
    public abstract class Signature
    {
        internal AsymmetricKeyParameter Key;
        internal X509Certificate[] Chain;

        internal IDigitalSigner CreateSigner()
        {
            return new CmsSigner(Key, Chain);
        }

        private class CmsSigner : IDigitalSigner
        {
            private readonly AsymmetricKeyParameter key;
            private readonly X509Certificate[] chain;

            public CmsSigner(AsymmetricKeyParameter key, X509Certificate[] chain)
            {
                this.key = key;
                this.chain = chain;
            }

            public string CertificateName => chain[0].SubjectDN.ToString();

            public Task<int> GetSignatureSizeAsync()
            {
                return Task.FromResult(8192 + chain.Sum(c => c.GetEncoded().Length));
            }

            public Task<byte[]> GetSignatureAsync(Stream stream)
            {
                // The ranged stream over the saved file arrives positioned at its end.
                stream.Position = 0;
                var data = new MemoryStream();
                var buffer = new byte[81920];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    data.Write(buffer, 0, read);
                var generator = new CmsSignedDataGenerator();
                generator.AddSigner(key, chain[0], CmsSignedGenerator.DigestSha256);
                generator.AddCertificates(CollectionUtilities.CreateStore(chain));
                return Task.FromResult(generator.Generate(new CmsProcessableByteArray(data.ToArray()), false).GetEncoded());
            }
        }
    }

    /// <summary>A signature made with the key in a PKCS#12 (.pfx) file.</summary>
    public class PKCS7 : Signature
    {
        public PKCS7(string pfx, string password)
        {
            var store = new Pkcs12StoreBuilder().Build();
            using (var stream = File.OpenRead(pfx))
                store.Load(stream, (password ?? string.Empty).ToCharArray());
            string alias = store.Aliases.First(a => store.IsKeyEntry(a));
            Key = store.GetKey(alias).Key;
            Chain = store.GetCertificateChain(alias).Select(e => e.Certificate).ToArray();
        }
    }

    /// <summary>A signature made with a certificate (and its private key) from a certificate store.</summary>
    public class ExternalSignature : Signature
    {
        public ExternalSignature(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            Key = DotNetUtilities.GetKeyPair(certificate.PrivateKey).Private;
            Chain = new[] { DotNetUtilities.FromX509Certificate(certificate) };
        }
    }
}
