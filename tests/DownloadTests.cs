/*
 * Checks the start-up download rules against served sample content. A raised manifest version
 * fetches every file again, a file the server lacks is given up without leaving a partial copy,
 * and the certificate check turns down a self-signed certificate. The first two tests serve a
 * temporary copy from a server of their own, so their edits stay out of the shared content.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Xunit;

/// <summary>The rules of the start-up downloads that the rest of the program rests on.</summary>
public class DownloadTests : GameTest
{
    [Fact]
    public void AHigherManifestVersionDownloadsEverythingAgain()
    {
        using VideoServer server = Play.ServeCopy(out string root);
        Play.Start(server: server);
        Assert.True(Play.Until(() => Play.Find<HomeView>() != null));
        Assert.Equal(1, PlayerPrefs.GetInt(GameConstants.VIDEO_MANIFEST_VER_KEY));

        string manifest = Path.Combine(root, "videos", "video_manifest_jul19.json");
        // Only the version number changes, so the second round of downloads can come from the
        // version alone.
        File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("\"version\": 1", "\"version\": 2"));
        int requests = server.Requests.Count;
        // With newDevice false the data folder of the first start is kept, so the program starts
        // from the files it already fetched.
        Play.Start(newDevice: false, server: server);
        Assert.True(Play.Until(() => Play.Find<HomeView>() != null));

        Assert.Equal(4, server.Requests.Count - requests);
        Assert.Equal(2, PlayerPrefs.GetInt(GameConstants.VIDEO_MANIFEST_VER_KEY));
        Assert.True(URLVideoManager.instance.fileTracker.checkIfFileComplete("watcher1.png"));
    }

    [Fact]
    public void AMissingFileEndsCancelledAndLeavesNoFileBehind()
    {
        using VideoServer server = Play.ServeCopy(out string root);
        File.Delete(Path.Combine(root, "videos", "watchers", "thumbs", "watcher2.png"));
        Play.Start(server: server);

        Assert.True(Play.Until(() => Play.Find<HomeView>() != null));
        // The server records a path before it looks for the file, so the request that got a 404
        // still shows up here.
        Assert.Contains("/videos/watchers/thumbs/watcher2.png", server.Requests);
        Assert.False(File.Exists(Play.DataFile("watcher2.png")));
        Assert.False(URLVideoManager.instance.fileTracker.checkIfFileComplete("watcher2.png"));
        Assert.True(URLVideoManager.instance.fileTracker.checkIfFileComplete("watcher1.png"));
        Assert.False(URLVideoManager.instance.isDownloading);
    }

    [Fact]
    public void ACertificateThatDoesNotChainToATrustedRootIsRefused()
    {
        Play.Start();
        using RSA key = RSA.Create(2048);
        using X509Certificate2 certificate = new CertificateRequest("CN=downloads.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        using X509Chain chain = new X509Chain();
        // A self-signed certificate's chain ends at itself rather than at a trusted root; the
        // check gets it with a null sender and the chain-error flag.
        chain.Build(certificate);

        Assert.False(URLVideoManager.instance.validateServerCertificate(null, certificate, chain, SslPolicyErrors.RemoteCertificateChainErrors));
    }
}
