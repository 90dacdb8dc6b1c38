using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The title's start: the patch hash list, then the master tables from the patch server.
public class TitleTests
{
    BriterenPatchManager patch;
    GoeDataTableManager tables;

    // The "login" scene's managers that the title's load uses, with the patch URL pointed at server.
    void Setup(string patchUrl)
    {
        EngineHost.Reset();
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "TitleTests-" + Guid.NewGuid());
        patch = new GameObject("BriterenPatchManager").AddComponent<BriterenPatchManager>();
        patch.SaleUrl = patchUrl;
        patch.enableMD5HashCheck = true;
        patch.loadingResourcePatchList = false;
        tables = new GameObject("GoeDataTableManager").AddComponent<GoeDataTableManager>();
    }

    // What GoeTitleScene.startLoadPatch does before the icons: hash list, query mode, all tables.
    bool RunTitleLoad()
    {
        bool done = false;
        patch.StartCoroutine(GameWorld.LoadTables(() => done = true));
        return EngineHost.RunUntil(() => done, 3000);
    }

    [Fact]
    public void TitleLoadsTheMasterTablesFromThePatchServer()
    {
        // The "login" scene's managers, the tables loaded from the server stand-in as the title loads them.
        GameWorld.Setup("title");
        patch = BriterenPatchManager.Instance;
        tables = GoeDataTableManager.Instance;

        Assert.Equal(BriterenPatchManager.PatchHashResult.Success, patch.patchHashResult);
        Assert.Equal(32, patch.versionMD5.Length);
        Assert.True(patch.IsChangeMD5());
        // The startup constants the title reads, and a table's rows by id.
        Assert.Equal("5", tables.GetText(800000002));
        Assert.Equal(120, tables.GetIntFromTextStartupData(800002058));
        GoeTableData items = tables.GetTableData(GoeDataTableManager.Tables.itemdatas);
        Assert.Equal(0, items.GetIntFromId(1, "category"));
        Assert.Equal("Swordsman", tables.GetItemNameFromID(1));
        Assert.Equal(100, tables.GetIntFromLabel("supporter_data", tables.GetSupporterDataID(2500001, 1), "exp"));

        // The title's Awake runs through: off the production server it shows the shipped build version.
        GoeTitleScene title = GameWorld.Build<GoeTitleScene>(t => t.IDCheck = GameWorld.Part<GoeIDCheck>(t));
        Assert.Equal("Build Version : 1", title.BuildVersion.text);
        Assert.False(title.GooglePlusButton.activeSelf);
        // The back key asks before the game quits, in the table's words.
        EngineHost.SetKey(KeyCode.Escape, true);
        Assert.True(EngineHost.RunUntil(() => GameWorld.DialogUp, 30));
        Assert.Contains("Log: EtceteraAndroid alert: Quit / Quit the game? [Yes] [No]", EngineHost.Log);
    }

    [Fact]
    public void ATableDownloadThatFailsIsFetchedAgain()
    {
        var requests = new List<string>();
        int port = GameServer.FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // The patch files, but the first request for the item table answers 500.
        var thread = new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch (Exception) { return; }
                string path = c.Request.Url.AbsolutePath;
                byte[] body;
                string type;
                lock (requests) requests.Add(path);
                bool fail = path.EndsWith("/itemdatas.csv") && requests.FindAll(p => p == path).Count == 1;
                if (fail || !PatchFiles.TryServe(path, out body, out type)) c.Response.StatusCode = fail ? 500 : 404;
                else c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }) { IsBackground = true };
        thread.Start();
        try
        {
            Setup("http://127.0.0.1:" + port + "/");
            Assert.True(RunTitleLoad());

            lock (requests) Assert.Equal(2, requests.FindAll(p => p == "/android/itemdatas.csv").Count);
            Assert.True(tables.ContainsId("itemdatas", 10101));
        }
        finally { listener.Close(); }
    }
}
