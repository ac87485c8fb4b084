/*
 * Checks two singletons that keep process-wide state: the language-file list and the per-panel
 * scene store. Because both outlive a single test, the class joins the "Global state" collection,
 * and xUnit runs tests in one collection one after another. The first test loads the shipped
 * language folder and reads captions from a language file as INI data. The second saves, renames
 * and deletes scene slots, then reloads from disk to see what persisted.
 */
using System.IO;
using XSpliteS.Model;
using XSpliteS.SceneModel;
using Xunit;

namespace XSpliteS.Tests
{
    [Collection("Global state")]
    public class LanguageAndSceneTests
    {
        [Fact]
        public void LanguageListAndChineseCaption()
        {
            LanguageFileMangr mgr = LanguageFileMangr.GetInst();
            mgr.LoadLanguageFile(Path.Combine(TestData.ShippedDir, "Language"));
            // A name lookup gives a list index, or -1 for an unknown language, as the Klingon
            // check shows.
            int zh = mgr.getIndexByName("Chinese");
            Assert.True(zh >= 0);
            Assert.Equal("Chinese", mgr.LanguageNameById(zh));
            Assert.Equal("English", mgr.m_vLanguageFilelist[mgr.getIndexByName("English")].ToString());
            Assert.Equal(-1, mgr.getIndexByName("Klingon"));

            // A language's file is its listed name plus ".txt" in the Language folder. It is read
            // by section, key and an empty default.
            string file = Path.Combine(TestData.ShippedDir, "Language", mgr.LanguageNameById(zh) + ".txt");
            Assert.Equal("从设备,取级联源,发本地源", UtilityDll.ReadIniData("DeviceModeData", "mode_3", "", file));
            Assert.Equal("设置分辨率成功", UtilityDll.ReadIniData("ErrCode", "5", "", file));

            // After loading a folder that doesn't exist, the list is empty, so each load replaces
            // the earlier entries instead of adding to them.
            mgr.LoadLanguageFile(Path.Combine(TestData.TempDir(), "absent"));
            Assert.Empty(mgr.m_vLanguageFilelist);
        }

        [Fact]
        public void SceneSlotsSurviveAReload()
        {
            Global.App_path = TestData.TempDir();
            Directory.CreateDirectory(Path.Combine(Global.App_path, "Data"));
            SceneManager mgr = SceneManager.GetInst();
            mgr.loadAllSceneFile();
            var list = mgr.GetSceneListByPanel(0);
            // Even with no scene files, panel 0 always has the full slot count. No slot counts as
            // existing yet.
            Assert.Equal(SceneManager.SCENE_SLOT_COUNT, list.Count);
            Assert.False(mgr.IsExistSceneId(0, 2));

            mgr.SaveSceneLayout(2, "morning");
            mgr.SaveSceneLayout(3, "evening");
            mgr.UpdateSceneNameById(0, 2, "day");
            mgr.DeleteSceneById(0, 3);
            // Renaming a slot that was never saved must not make it exist after the reload.
            mgr.UpdateSceneNameById(0, 4, "never saved");

            mgr.loadAllSceneFile();
            // The reload refills the same list object, so references that callers hold stay valid.
            Assert.Same(list, mgr.GetSceneListByPanel(0));
            SceneManager.DeviceScene scene = null;
            Assert.True(mgr.GetSceneById(0, 2, ref scene));
            Assert.Equal("day", scene.Name);
            Assert.False(mgr.IsExistSceneId(0, 3));
            // Position 2 is empty while id 2 reads "day", so list positions are not the same as
            // scene ids.
            Assert.Equal("", list[2].Name);
            Assert.False(mgr.IsExistSceneId(0, 4));
        }
    }
}
