/*
 * Checks the PDF signing service end to end, using only its interface, on one-page PDFs and
 * self-signed .pfx certificates made in a per-test temporary folder. The signing test calls the
 * service in a fixed order: certificate checks, then SetCertFile, then SetSourceFile, then
 * Transform. It then reads the signature back out of the file and verifies it with BouncyCastle
 * against the certificate it generated. The other tests check which error code and description
 * each failing call leaves behind, and that a failed signing does not change the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using PdfSharp.Pdf;
using WXFSGNPDF;
using Xunit;

namespace WXFSGNPDF.Tests
{
    public class SignPdfTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder,
        /// and Dispose removes it along with everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wxfsgnpdf-" + Guid.NewGuid().ToString("N"));

        public SignPdfTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static WXFSGNPDFInterface Create()
        {
            // The type is found by its assembly-qualified name at run time, with throwOnError set
            // to true, so a missing type fails the test at once. The tests only see the interface.
            return (WXFSGNPDFInterface)Activator.CreateInstance(Type.GetType("WXFSGNPDF.WXFSGNPDFService, WXFSGNPDF", true));
        }

        private string MakePdf(string name)
        {
            string path = Path.Combine(dir, name);
            using (var doc = new PdfDocument())
            {
                doc.AddPage();
                // Saving inside the using block writes a valid one-page PDF before the document is
                // disposed.
                doc.Save(path);
            }
            return path;
        }

        // A self-signed RSA certificate with its key in a password-protected .pfx file.
        private X509Certificate MakePfx(string path, string password)
        {
            var generator = new RsaKeyPairGenerator();
            // 2048-bit RSA key with a fresh random source, so each call makes a new key pair.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
            var certGenerator = new X509V3CertificateGenerator();
            var name = new X509Name("CN=Signer Test");
            certGenerator.SetSerialNumber(BigInteger.ValueOf(7));
            // Issuer and subject are the same name, so the certificate is self-signed by its own
            // key on the next lines.
            certGenerator.SetIssuerDN(name);
            certGenerator.SetSubjectDN(name);
            // The validity starts a day back, so a small clock difference cannot make the
            // certificate not yet valid.
            certGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGenerator.SetNotAfter(DateTime.UtcNow.AddDays(30));
            certGenerator.SetPublicKey(pair.Public);
            X509Certificate cert = certGenerator.Generate(new Asn1SignatureFactory("SHA256WithRSA", pair.Private));
            var store = new Pkcs12StoreBuilder().Build();
            // The certificate is stored as a one-entry chain beside the private key, under the
            // alias "signer".
            store.SetKeyEntry("signer", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (var stream = File.Create(path))
                store.Save(stream, password.ToCharArray(), new SecureRandom());
            // The returned certificate is what the signing test later verifies the signature
            // against.
            return cert;
        }

        [Fact]
        public void SignsPdfInPlaceWithCertificateFile()
        {
            string pdf = MakePdf("doc.pdf"), pfx = Path.Combine(dir, "me.pfx");
            X509Certificate cert = MakePfx(pfx, "secret");
            var signer = Create();
            Assert.True(signer.CheckCertificateExists(false, pfx, null, null, null));
            Assert.True(signer.VerfiyPassword(pfx, "secret"));
            signer.SetCertFile(pfx, null, null, null, false);
            Assert.True(signer.SetSourceFile(IntPtr.Zero, pdf));
            // Transform is given the .pfx password, the reason and the location. It signs the file
            // at the source path in place, which is why the same path is read back below.
            Assert.True(signer.Transform("secret", "Approved", "Office"));
            Assert.False(signer.IsFileSkiped());

            byte[] signedFile = File.ReadAllBytes(pdf);
            // ISO-8859-1 maps each byte to exactly one char, so string indices match the byte
            // offsets used by ByteRange and Substring.
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(signedFile);
            var range = Regex.Match(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]");
            Assert.True(range.Success);
            int[] r = Enumerable.Range(1, 4).Select(i => int.Parse(range.Groups[i].Value)).ToArray();
            // The signed data is bytes [r0, r0+r1) followed by [r2, r2+r3). For example, [0 840
            // 17226 512] gives bytes 0–839 and 17226–17737.
            byte[] signedData = signedFile.Skip(r[0]).Take(r[1]).Concat(signedFile.Skip(r[2]).Take(r[3])).ToArray();
            // This treats the gap between r0+r1 and r2 as the hex string plus its '<' and '>',
            // which holds when r0 is 0. In the example above, it starts at 841 and takes
            // 17226-840-2 = 16384 hex chars.
            string hex = text.Substring(r[0] + r[1] + 1, r[2] - r[1] - 2);
            // Each pair of hex digits becomes one byte, so 16384 chars become 8192 bytes, mostly
            // zero padding after the DER object.
            byte[] padded = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            // Only the first ASN.1 object is read and then re-encoded, which drops the trailing
            // zero padding before CMS parsing.
            byte[] contents = new Org.BouncyCastle.Asn1.Asn1InputStream(padded).ReadObject().GetEncoded();
            // The signature is detached, so the bytes covered by ByteRange are given as the signed
            // content.
            var cms = new CmsSignedData(new CmsProcessableByteArray(signedData), contents);
            // Single also checks that there is exactly one signer.
            SignerInformation info = cms.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
            Assert.True(info.Verify(cert));
            // These checks assume the reason and location are written as plain literal strings in
            // the file.
            Assert.Contains("/Reason(Approved)", text);
            Assert.Contains("/Location(Office)", text);
        }

        [Fact]
        public void WrongPasswordLeavesFileUnsignedAndReportsConversionError()
        {
            string pdf = MakePdf("doc.pdf"), pfx = Path.Combine(dir, "me.pfx");
            MakePfx(pfx, "secret");
            byte[] before = File.ReadAllBytes(pdf);
            var signer = Create();
            Assert.False(signer.VerfiyPassword(pfx, "wrong"));
            // The failed password check leaves code 7 and this exact text for the caller to read.
            Assert.Equal(7, signer.GetErrorCode());
            Assert.Equal("The password is incorrect.", signer.GetErrorDescription());
            signer.SetCertFile(pfx, null, null, null, false);
            Assert.True(signer.SetSourceFile(IntPtr.Zero, pdf));
            // Signing with the wrong password fails in Transform, not in SetSourceFile, which
            // still accepted the file.
            Assert.False(signer.Transform("wrong", "r", "l"));
            Assert.Equal(3, signer.GetErrorCode());
            Assert.EndsWith("doc.pdf could not be signed.", signer.GetErrorDescription());
            // A byte-for-byte comparison shows nothing is written to the file when signing fails.
            Assert.Equal(before, File.ReadAllBytes(pdf));
        }

        [Fact]
        public void UnreadableFilesAndMissingCertificateAreReported()
        {
            string bad = Path.Combine(dir, "bad.pdf");
            // The file exists but holds plain text, so only the PDF reading can fail, not the file
            // lookup.
            File.WriteAllText(bad, "no pdf here");
            var signer = Create();
            Assert.False(signer.SetSourceFile(IntPtr.Zero, bad));
            Assert.Equal(2, signer.GetErrorCode());
            Assert.False(signer.IsFileValid(bad));
            // Each failing call replaces the previous error code, so the 2 from SetSourceFile is
            // now 3.
            Assert.Equal(3, signer.GetErrorCode());
            // The .pfx path points to a file that was never created.
            Assert.False(signer.CheckCertificateExists(false, Path.Combine(dir, "none.pfx"), null, null, null));
            Assert.Equal(6, signer.GetErrorCode());
            Assert.Equal("No certificate is selected.", signer.GetErrorDescription());
        }

        [Fact]
        public void LicenceIsRefusedWithoutAKey()
        {
            // The licence text is read from the assembly's StringManager resources before the
            // library is asked; the library then refuses the empty one.
            Assert.Contains("WXFSGNPDF.StringManager.resources", typeof(WXFSGNPDFService).Assembly.GetManifestResourceNames());
            var signer = Create();
            Assert.False(signer.InitLicense());
            Assert.Equal(1, signer.GetErrorCode());
        }
    }
}
