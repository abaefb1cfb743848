/*
 * Runs the Loading scene against a version host served from stubs/www or from a changed copy of
 * it. Checks what hot update downloads into Application.persistentDataPath and what it skips,
 * retries or refuses. The platform given to World.Reset picks the version file (windows or
 * android), and with none given the loader stops. Further tests take Menu through
 * ModuleSceneLoader's bundles, the exit box, and private ModuleHotUpdate methods called by
 * reflection. They also cover a missing bundle file, an unreadable bundle, and a ModuleData value
 * written and read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using zaldelin.evdaza.www;

namespace Tests
{
    /// <summary>
    /// Loading (hot update, encrypted scene bundles) and Menu (scene jumps, exit box), then the
    /// rules they rest on.
    /// </summary>
    public class LoadingTests
    {
        /// <summary>
        /// Every file a full Loading run leaves in persistentDataPath: a shared asset bundle, then
        /// an asset bundle and a scene bundle for Menu and each game.
        /// </summary>
        static readonly string[] sFiles = { "public_asset", "menu_asset", "menu", "tetris_asset", "tetris", "tank_asset", "tank", "landmine_asset", "landmine", "poker_asset", "poker" };

        static void LoadToMenu()
        {
            World.Reset("WindowsPlayer");
            Runner.Start("Loading");
            Assert.True(World.Answered(() => "Menu" == World.ActiveScene));
        }

        [Fact]
        public void LoadingDownloadsEveryFileOpensMenuAndLaterSkipsUnchangedFiles()
        {
            using (World.VersionHost())
            {
                World.Reset("WindowsPlayer");
                Runner.Start("Loading");
                float bar = 0;
                HashSet<string> contents = new HashSet<string>();
                // The condition is also used to sample the progress bar on every check, keeping
                // its highest value and each text shown until Menu opens. Its own result is
                // asserted on the next line instead.
                World.Answered(() =>
                {
                    GameObject slider = GameObject.Find("ProgressBar");
                    if (null != slider)
                    {
                        bar = Math.Max(bar, slider.GetComponent<Slider>().value);
                        contents.Add(GameObject.Find("ProgressContent").GetComponent<Text>().text);
                    }
                    return "Menu" == World.ActiveScene;
                });

                Assert.Equal("Menu", World.ActiveScene);
                Assert.True(bar > 0.5f);
                Assert.Contains("正在下载版本文件", contents);
                Assert.True(World.Logged("json string:"));
                string persistent = Application.persistentDataPath;
                Assert.All(sFiles, f => Assert.True(File.Exists(Path.Combine(persistent, f))));
                Assert.True(World.Logged("public mi:F8749051879AF2EB0F13335C6E570F8B"));
                Assert.True(World.Logged("scene mi:1A80BD4163E58A3257DB36621A120907"));
                // The write time is kept to show that the second run does not rewrite an unchanged
                // file.
                DateTime written = File.GetLastWriteTimeUtc(Path.Combine(persistent, "menu"));

                // The restart keeps persistentDataPath. Each of the 11 files is checked by its
                // local md5, none is missing, and menu keeps its old write time.
                World.Restart();
                Runner.Start("Loading");
                Assert.True(World.Answered(() => "Menu" == World.ActiveScene));
                Assert.Equal(sFiles.Length, World.Count("local md5:"));
                Assert.False(World.Logged("file not exist"));
                Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(persistent, "menu")));
            }
        }

        [Fact]
        public void LoadingTriesThreeMoreTimesWhenTheHostIsDownThenOpensMenuAndKnowsItsPlatforms()
        {
            World.Reset("WindowsPlayer");
            Runner.Start("Loading");
            // With no version host there are four failures: the first try, then three more logged
            // with a count falling from 2 to 0.
            Assert.True(World.Answered(() => World.Logged("try count is out")));
            Assert.True(World.Logged("try again download version file:2"));
            Assert.True(World.Logged("try again download version file:0"));
            Assert.Equal(4, World.Count("load version file error:"));
            // With what is on the device: here nothing, so the loader skips every bundle.
            Assert.True(World.Answered(() => "Menu" == World.ActiveScene));

            // Reset without a platform leaves the loader on an unknown platform, so it logs that
            // and never leaves Loading.
            World.Reset();
            Runner.Start("Loading");
            Runner.Wait(0.1f);
            Assert.True(World.Logged("unknow platform"));
            Assert.Equal("Loading", World.ActiveScene);
        }

        [Fact]
        public void AndroidDownloadsTheNewerAppAndStartsItsInstallButNotAFailedDownload()
        {
            using (World.VersionHost())
            {
                World.Reset("Android");
                Runner.Start("Loading");
                Assert.True(World.Answered(() => World.Logged("Install New Apk Ok")));

                // Installed 1.0.0 against 1.0.1 on the server, so the newer app is downloaded as
                // pritevo.apk.
                Assert.True(World.Logged("version current:1.0.0; version server:1.0.1"));
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "pritevo.apk")));
                // The install is started through an Android activity intent, seen here as its
                // logged call.
                Assert.True(World.Logged("android: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)"));
            }

            string root = Root();
            // The copied android version file now names an app that the host does not serve.
            File.WriteAllText(Path.Combine(root, "pritevo/android/version_default.json"), "{\"app\": {\"version\": \"1.0.1\", \"path\": \"missing.apk\"}, \"sources\": [{\"name\": \"default\", \"path\": \"http://version.example/pritevo/files/\"}]}");
            using (World.VersionHost(root))
            {
                World.Reset("Android");
                Runner.Start("Loading");
                Assert.True(World.Answered(() => World.Logged("update file failed:missing.apk")));
                // The wait gives a late install time to show up before the checks below.
                Runner.Wait(2.5f);
            }
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "missing.apk")));
            Assert.False(World.Logged("Install New Apk Ok"));
        }

        /// <summary>A version host's folder: a copy of stubs/www.</summary>
        static string Root()
        {
            // A fresh folder per call, so tests that change files never share them.
            string root = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(World.Www, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(root, Path.GetRelativePath(World.Www, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return root;
        }

        [Fact]
        public void AFileIsTakenFromTheFirstSourceThatServesItsMd5AndAFailedOrOtherDownloadIsNotSaved()
        {
            string root = Root();
            string version = Path.Combine(root, "pritevo/windows/version_default.json");
            // A second source, gone, is added after default. poker is then overwritten with bytes
            // whose md5 no source serves.
            File.WriteAllText(version, File.ReadAllText(version).Replace("{\"name\": \"default\", \"path\": \"http://version.example/pritevo/files/\"}",
                "{\"name\": \"default\", \"path\": \"http://version.example/pritevo/files/\"}, {\"name\": \"gone\", \"path\": \"http://version.example/gone/\"}"));
            File.WriteAllText(Path.Combine(root, "pritevo/files/poker"), "other bytes");

            using (World.VersionHost(root))
            {
                World.Reset("WindowsPlayer");
                Runner.Start("Loading");
                Assert.True(World.Answered(() => "Menu" == World.ActiveScene));
            }
            string persistent = Application.persistentDataPath;
            // menu comes from the first source byte for byte. poker is never saved, since neither
            // source gave bytes matching its md5.
            Assert.Equal(File.ReadAllBytes(Path.Combine(World.Www, "pritevo/files/menu")), File.ReadAllBytes(Path.Combine(persistent, "menu")));
            Assert.False(File.Exists(Path.Combine(persistent, "poker")));
        }

        [Fact]
        public void MenuJumpsToAGameThroughTheLoaderAndBack()
        {
            using (World.VersionHost())
                LoadToMenu();
            // The loader's current bundle is read from its private field. A Unity object compares
            // false once unloaded, which the loop checks.
            AssetBundle menu = (AssetBundle)typeof(ModuleSceneLoader).GetField("mAssetCurrent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ModuleSceneLoader.GetInstance());
            Assert.True(menu);

            foreach (string game in new[] { "Tetris", "Tank", "Landmine", "Poker" })
            {
                Runner.Execute("button " + game);
                Assert.True(World.Answered(() => game == World.ActiveScene));
                // The bundle path is built from persistentDataPath and the lower-case scene name.
                Assert.True(World.Logged("load asset:file:///" + Application.persistentDataPath + "/" + game.ToLower()));
                // The scene's bundle replaces the one before it, which is unloaded.
                Assert.False(menu);

                Runner.Execute("button Menu");
                Runner.Wait(0.1f);
                Assert.Equal("Menu", World.ActiveScene);
            }
            // Back returns to the game visited last, here Poker.
            Runner.Execute("button Back");
            Runner.Wait(0.1f);
            Assert.Equal("Poker", World.ActiveScene);
        }

        [Fact]
        public void EscapeAsksBeforeQuittingAndTwiceQuits()
        {
            World.Reset();
            Runner.Start("Menu");
            Runner.Wait(1.5f);
            Text content = GameObject.Find("MessageText").GetComponent<Text>();

            Runner.Execute("key Escape");
            Assert.Equal("是否退出游戏？", content.text);
            // The box is shown at local zero and hidden by moving x to 9999.
            Assert.Equal(Vector3.zero, GameObject.Find("MessageBox").transform.localPosition);
            Runner.Execute("button No");
            Assert.Equal(9999f, GameObject.Find("MessageBox").transform.localPosition.x);
            Assert.False(PlayerLoop.QuitRequested);

            Runner.Execute("button Exit");
            Runner.Execute("button Yes");
            Assert.True(PlayerLoop.QuitRequested);

            World.Reset();
            Runner.Start("Menu");
            Runner.Wait(1.5f);
            // Two Escapes half a second apart quit without an answer in the box.
            Runner.Execute("key Escape");
            Runner.Wait(0.5f);
            Runner.Execute("key Escape");
            Assert.True(PlayerLoop.QuitRequested);
        }

        static object Call(object target, string name, params object[] args)
        {
            // The method is found by the exact runtime types of the arguments, so none may be
            // null: GetType on a null argument throws.
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        [Fact]
        public void AppVersionsAreComparedPartByPart()
        {
            World.Reset();
            ModuleHotUpdate update = new GameObject().AddComponent<ModuleHotUpdate>();
            // Compared part by part, not as text: 1.0.10 is above 1.0.9, and 2.0.0 above
            // 1.999.999, so parts up to 999 never spill into the next. A string with only two
            // parts gives 0.
            Assert.True((int)Call(update, "GetVersionFromString", "1.0.10") > (int)Call(update, "GetVersionFromString", "1.0.9"));
            Assert.True((int)Call(update, "GetVersionFromString", "2.0.0") > (int)Call(update, "GetVersionFromString", "1.999.999"));
            Assert.Equal(0, (int)Call(update, "GetVersionFromString", "1.0"));
        }

        [Fact]
        public void AFileWhoseMd5MatchesIsSkipped()
        {
            World.Reset("WindowsPlayer");
            ModuleHotUpdate update = new GameObject().AddComponent<ModuleHotUpdate>();
            // All three entries list the md5 of "abc". same holds "abc" and must be skipped;
            // changed holds other bytes and new does not exist.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "same"), "abc");
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "changed"), "old");
            JsonObject json = SimpleJson.SimpleJson.DeserializeObject("{\"sources\":[{\"name\":\"a\",\"path\":\"http://version.example/\"}],\"files\":["
                + "{\"name\":\"same\",\"path\":\"same\",\"md5\":\"900150983CD24FB0D6963F7D28E17F72\"},"
                + "{\"name\":\"changed\",\"path\":\"changed\",\"md5\":\"900150983CD24FB0D6963F7D28E17F72\"},"
                + "{\"name\":\"new\",\"path\":\"new\",\"md5\":\"900150983CD24FB0D6963F7D28E17F72\"}]}") as JsonObject;

            Assert.True((bool)Call(update, "UpdateFile", json));

            System.Collections.IList files = (System.Collections.IList)typeof(ModuleHotUpdate).GetField("mFileMap", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(update);
            // Only the files still to download are left in the private mFileMap, in the version
            // file's order.
            Assert.Equal(new[] { "changed", "new" }, files.Cast<object>().Select(f => f.GetType().GetField("Name").GetValue(f)));
        }

        [Fact]
        public void AVersionFileWithABomIsRead()
        {
            string root = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            string version = Path.Combine(root, "pritevo/windows/version_default.json");
            Directory.CreateDirectory(Path.GetDirectoryName(version));
            // The UTF-8 byte order mark (EF BB BF) is put in front of the served version file.
            File.WriteAllBytes(version, new byte[] { 0xEF, 0xBB, 0xBF }.Concat(File.ReadAllBytes(Path.Combine(World.Www, "pritevo/windows/version_default.json"))).ToArray());

            using (World.VersionHost(root))
            {
                World.Reset("WindowsPlayer");
                Runner.Start("Loading");
                // Reaching the per-file checks shows the version file was parsed despite the mark.
                Assert.True(World.Answered(() => World.Logged("file not exist:")));
            }
            Assert.True(World.Logged("data content BOM,jump BOM"));
            Assert.False(World.Logged("decode json file failed"));
        }

        [Fact]
        public void AMissingBundleFileIsLoggedAndSkipped()
        {
            World.Reset();
            Runner.Start("Menu");
            // Nothing is in persistentDataPath: each of the three bundle files is logged missing,
            // and the scene still opens.
            ModuleSceneLoader.GetInstance().LoadScene("Tank");

            Assert.True(World.Answered(() => World.Logged("file not find:" + Application.persistentDataPath + "/tank\n")));
            Assert.True(World.Logged("file not find:" + Application.persistentDataPath + "/public_asset"));
            Assert.True(World.Logged("file not find:" + Application.persistentDataPath + "/tank_asset"));
            Assert.True(World.Answered(() => "Tank" == World.ActiveScene));
        }

        [Fact]
        public void ABundleThatCannotBeReadIsLoggedAndMenuStays()
        {
            World.Reset();
            Runner.Start("Menu");
            foreach (string file in new[] { "public_asset", "tetris_asset" })
                File.Copy(Path.Combine(World.Www, "pritevo/files", file), Path.Combine(Application.persistentDataPath, file));
            // 13 zero bytes cannot be decrypted, so loading tetris throws CryptographicException
            // and Menu stays active.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "tetris"), new byte[13]);

            Runner.Execute("button Tetris");
            Assert.True(World.Answered(() => World.Logged("CryptographicException")));
            Runner.Wait(0.1f);
            Assert.Equal("Menu", World.ActiveScene);
        }

        [Fact]
        public void ModuleDataWritesAndReadsAValueBack()
        {
            World.Reset();
            // After Reset the key is unwritten, so Read returns the given default until Write
            // stores a value.
            Assert.Equal("MainScene", ModuleData.GetInstance().Read<string>("scene.last_name", "MainScene"));
            ModuleData.GetInstance().Write<string>("scene.last_name", "Tank");
            Assert.Equal("Tank", ModuleData.GetInstance().Read<string>("scene.last_name", "MainScene"));
        }
    }
}
