// Stand-in for the game's outgoing mail server: an SMTP server on this machine (the SmtpServer package) that takes
// a message over STARTTLS and writes it, as sent, to Mail/ of the data directory. Its certificate, made once for
// localhost, is kept in the machine's private keys and its certificate among the machine's trusted ones.
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using UnityEngine;

public sealed class MailServer : MessageStore
{
	public const string Host = "localhost";
	const string KeyFile = "/etc/ssl/private/game-mail-localhost.pfx";
	const string TrustedFile = "/etc/ssl/certs/game-mail-localhost.pem";

	static int port;

	// The folder that the messages are written to.
	public static string Folder
	{
		get { return Path.Combine(Engine.DataDirectory, "Mail"); }
	}

	// Starts the server once for this process and returns its port.
	public static int Start()
	{
		if (port == 0)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			X509Certificate2 certificate = Certificate();
			ISmtpServerOptions options = new SmtpServerOptionsBuilder().ServerName(Host)
				.Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).Certificate(certificate)).Build();
			SmtpServer.ComponentModel.ServiceProvider services = new SmtpServer.ComponentModel.ServiceProvider();
			services.Add(new MailServer());
			new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
		}
		return port;
	}

	// The certificate for localhost, made by the first program that finds none, and trusted by the machine.
	static X509Certificate2 Certificate()
	{
		if (!File.Exists(KeyFile))
		{
			using (RSA key = RSA.Create(2048))
			{
				CertificateRequest request = new CertificateRequest("CN=" + Host + ", O=Game mail server", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
				names.AddDnsName(Host);
				request.CertificateExtensions.Add(names.Build());
				request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
				using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10)))
				{
					try
					{
						using (FileStream file = new FileStream(KeyFile, FileMode.CreateNew))
						{
							byte[] pfx = made.Export(X509ContentType.Pfx);
							file.Write(pfx, 0, pfx.Length);
						}
					}
					catch (IOException) when (File.Exists(KeyFile))
					{
						// Another program made it first.
					}
				}
			}
		}
		X509Certificate2 certificate = X509CertificateLoader.LoadPkcs12FromFile(KeyFile, null);
		string pem = certificate.ExportCertificatePem();
		if (!File.Exists(TrustedFile) || File.ReadAllText(TrustedFile) != pem)
		{
			File.WriteAllText(TrustedFile, pem);
		}
		return certificate;
	}

	public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer,
		CancellationToken cancellationToken)
	{
		Directory.CreateDirectory(Folder);
		string name = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".eml";
		File.WriteAllBytes(Path.Combine(Folder, name), buffer.ToArray());
		return Task.FromResult(SmtpResponse.Ok);
	}
}
