/*
 * Drives the map editor scene through TestGame.Run command strings (keys, taps, typed text, button
 * presses) and checks the map through GameMap.mBallDic, which Balls turns into one sorted string.
 * Each test boots the scene again. Tests that save or create maps boot with copyAssets and first
 * delete the file of the id they will create. The first test then opens the Game scene to check
 * that a saved map plays with the balls it was saved with.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MapEditorTests
{
    // The map's balls as sorted "id type colour"
    static string Balls()
    {
        // The entries are sorted so that the string does not depend on the dictionary's order; an
        // empty map gives an empty string, which the undo test compares against.
        List<string> balls = new List<string>();
        foreach (KeyValuePair<string, Ball> kvp in TestGame.Find<GameMap>().mBallDic)
        {
            // Type and colour are written as their enum ints, so "2_0_0 2 3" is ball 2_0_0 with
            // type 2 and colour 3.
            balls.Add(kvp.Key + " " + (int)kvp.Value.mBallType + " " + (int)kvp.Value.mColorType);
        }
        balls.Sort();
        return string.Join(",", balls);
    }

    static void Open(string id)
    {
        // The create button opens the same input dialog, with the same OK button.
        TestGame.Run("key Open", "type " + id, "press EditorInput.OnOkBtn");
    }

    [Fact]
    public void CreateAddSaveThenEditorAndGameLoadTheSameBalls()
    {
        TestGame.Boot("MapEditor", copyAssets: true);
        // Without this, a map 1 left on disk would make "type 1" name an existing map.
        File.Delete("Assets/Resources/Map/1.bytes");
        TestGame.Run("wait 0.1", "press MapEditor.OnCreateMapBtn", "type 1", "press EditorInput.OnOkBtn", "key AddLayer");
        MapEditor editor = TestGame.Find<MapEditor>();
        editor.m_BallTypeDropdown.value = (int)EBallType.Stone;
        editor.m_ColorTypeDropdown.value = (int)EColorType.Green;
        // placed on an empty slot; a click on a ball and a right click drop the held ball
        TestGame.Run("key Add", "tap 460 640", "key Add", "tap 410 640", "key Add", "tap 435 683 right", "wait 0.1");
        string made = Balls();
        // Layer 1's six balls come with type and colour 0; the single added ball takes the Stone
        // and Green chosen above, as ints.
        Assert.Equal("1_0_0 0 0,1_1_0 0 0,1_2_0 0 0,1_3_0 0 0,1_4_0 0 0,1_5_0 0 0,2_0_0 2 3", made);
        Assert.True(editor.m_DirtySign.activeSelf);
        TestGame.Run("key Save", "wait 0.1");
        Assert.False(editor.m_DirtySign.activeSelf);
        // Reopening reads the saved file back, so an equal string shows that saving and loading
        // give the same balls.
        Open("1");
        Assert.Equal(made, Balls());
        // the game plays it as level 1, drawing the RAND colours
        Scenes.Open("Game");
        TestGame.Run("wait 2");
        GameMap map = TestGame.Find<GameMap>();
        Assert.Equal(7, map.GetBallCount());
        Assert.Equal(EColorType.Green, map.GetBall("2_0_0").mColorType);
        // This ball was saved with colour 0, but in play it gets a colour other than None.
        Assert.NotEqual(EColorType.None, map.GetBall("1_0_0").mColorType);
    }

    [Fact]
    public void OpenAndCreateRefuseBadIdsAndColourCountTurnsRed()
    {
        TestGame.Boot("MapEditor", copyAssets: true);
        // Frees id 11 for the successful create at the end of this test.
        File.Delete("Assets/Resources/Map/11.bytes");
        TestGame.Run("wait 0.1");
        Open("1");
        string log = TestGame.Out(() =>
        {
            foreach (string id in new string[] { "", "x", "99", "11" })
            {
                Open(id);
            }
            TestGame.Run("press MapEditor.OnCreateMapBtn", "type 2", "press EditorInput.OnOkBtn");
        });
        // There are four bad opens plus a create of the existing id 2, one "Error: " each; five
        // occurrences split the log into six parts.
        Assert.Equal(5, log.Split("Error: ").Length - 1);
        MapEditor editor = TestGame.Find<MapEditor>();
        Assert.Equal("当前地图:1", editor.m_CurMapName.text);
        // After the refusals, map 1 is still loaded with its six balls.
        Assert.Equal(6, TestGame.Find<GameMap>().GetBallCount());
        Assert.DoesNotContain("red", editor.m_CurColorCount.text);
        // a third colour against the table's two
        editor.m_ColorTypeDropdown.value = (int)EColorType.Yellow;
        // The tap selects 1_0_0, ChangeColor gives it the Yellow held in the dropdown (int 1 in
        // Balls) and clears the selection.
        TestGame.Run("tap 410 640", "key ChangeColor");
        Assert.Contains("1_0_0 0 1", Balls());
        Assert.False(TestGame.Find<GameMap>().GetBall("1_0_0").mSelected);
        Assert.Contains("<color=red> 3", editor.m_CurColorCount.text);
        TestGame.Run("press MapEditor.OnCreateMapBtn", "type 11", "press EditorInput.OnOkBtn");
        Assert.Equal("当前地图:11", editor.m_CurMapName.text);
        // The newly created map 11 starts with no balls.
        Assert.Equal(0, TestGame.Find<GameMap>().GetBallCount());
    }

    [Fact]
    public void UndoWalksBackOneStepAndKeepsTwenty()
    {
        TestGame.Boot("MapEditor", copyAssets: true);
        TestGame.Run("wait 0.1");
        Open("1");
        string loaded = Balls();
        MapEditor editor = TestGame.Find<MapEditor>();
        // a third colour, saved, then undone: two colours again, and unsaved
        editor.m_ColorTypeDropdown.value = (int)EColorType.Yellow;
        TestGame.Run("tap 410 640", "key ChangeColor", "key Save", "wait 0.1");
        Assert.Contains("<color=red> 3", editor.m_CurColorCount.text);
        // The save clears the dirty sign while the third colour is on the map.
        Assert.False(editor.m_DirtySign.activeSelf);
        TestGame.Run("key Undo", "wait 0.1");
        Assert.Equal(loaded, Balls());
        Assert.DoesNotContain("red", editor.m_CurColorCount.text);
        // Undo goes back past the saved state, so the map differs from the file again and the
        // dirty sign returns.
        Assert.True(editor.m_DirtySign.activeSelf);
        // 21 steps: the first (the loaded map) falls out
        TestGame.Run("press MapEditor.OnSelectAllBtn");
        // The first Delete removes every selected ball and each later one adds a step to the
        // history. With twenty states kept, the loaded map drops out, so the oldest state left is
        // the empty one.
        for (int i = 0; i < 21; ++i)
        {
            TestGame.Run("key Delete");
        }
        for (int i = 0; i < 21; ++i)
        {
            TestGame.Run("key Undo");
        }
        Assert.Equal(string.Empty, Balls());
    }

    [Fact]
    public void CommandPromptMatchesPrefixesInOrder()
    {
        // No copyAssets here, since this test only opens map 1 and never saves.
        TestGame.Boot("MapEditor");
        TestGame.Run("wait 0.1");
        Open("1");
        MapEditor editor = TestGame.Find<MapEditor>();
        // "icybomb" starts like "ice", which comes first
        string[] commands = { "Stone", "bl", "icybomb", "ib", "db", "xyz" };
        // These are the dropdown values after each command. A command that names only a type
        // ("icybomb") keeps the previous colour, and an unknown one ("xyz") changes neither
        // dropdown.
        EBallType[] types = { EBallType.Stone, EBallType.Color, EBallType.Ice, EBallType.IcyBomb, EBallType.Color, EBallType.Color };
        EColorType[] colours = { EColorType.None, EColorType.Blue, EColorType.Blue, EColorType.None, EColorType.DeepBlue, EColorType.DeepBlue };
        for (int i = 0; i < commands.Length; ++i)
        {
            TestGame.Run("key InputCmd", "type " + commands[i], "press EditorInput.OnOkBtn");
            Assert.Equal(types[i], (EBallType)editor.m_BallTypeDropdown.value);
            Assert.Equal(colours[i], (EColorType)editor.m_ColorTypeDropdown.value);
        }
    }
}
