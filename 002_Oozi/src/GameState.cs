/*
 * Keeps the player's progress and display choices in public fields and copies them to and from the
 * storage module by reflection. StoreToSaveFile writes each scalar field under its own name and
 * each array element under the name plus its index. It then adds the volumes, vibration, bloom and
 * the live screen settings before calling SaveData. StartLoadingSaveFile asks storage to load, and
 * LoadFromStorageData then reads StorageModule.Get.StorageData back into the same fields and the
 * same modules. Both directions swallow every exception.
 */
using IndieEngine;

namespace Oozi
{
    public class GameState
    {

        /// <summary>
        /// These counts fix the array lengths, and save and load loop over those lengths. With 44
        /// challenges, for example, the keys run from ChallengesScores0 to ChallengesScores43.
        /// </summary>
        private const int NumChallenges = 44;
        private const int NumArcades = 20;
        private const int NumStoryLevels = 24;

        public bool GameEverStarted = false;

        public bool IsFullscreen;
        public bool IsLetterboxing;
        public int ScreenWidth;
        public int ScreenHeight;
        public bool IsHardcore;
        public bool IsEasy;

        public int StoryModeLevel;
        public int[] StoryModeScores = new int[NumStoryLevels];

        public bool[] ChallengesUnlocked = new bool[NumChallenges];
        public bool[] ChallengesCompleted = new bool[NumChallenges];
        public int[] ChallengesScores = new int[NumChallenges];

        public int ArcadeLevelsUnlocked;
        public bool[] ArcadesCompleted = new bool[NumArcades];
        public int[] ArcadesScores = new int[NumArcades];

        public int[] ChallengeStarsObtained = new int[NumChallenges];
        public int[] ArcadeStarsObtained = new int[NumArcades];
        public int[] StoryStarsObtained = new int[NumStoryLevels];

        /// <summary>
        /// Skipped by both save and load, so it never passes through StorageData.
        /// </summary>
        public int LastSavedField;

        /// <summary>
        /// In the demo the value moves in fixed steps: 0% at level 0, 5% at level 2, 10% at level 6
        /// and 15% at any other level. Otherwise it is the level over 24, times 100, rounded: level
        /// 12 gives 50%, and level 5 gives 20.83, so 21%. Level 3 gives exactly 12.5, which
        /// Math.Round's default round-half-to-even turns into 12%.
        /// </summary>
        public string StoryModeProgress
        {
            get
            {
                if (TheGame.Get.IsDemo)
                {
                    if (StoryModeLevel == 0)
                        return "0%";
                    if (StoryModeLevel == 2)
                        return "5%";
                    if (StoryModeLevel == 6)
                        return "10%";
                    return "15%";
                }
                return ((int)System.Math.Round((StoryModeLevel / (float)NumStoryLevels) * 100)) + "%";
            }
        }

        /// <summary>
        /// A field of an unlisted type throws into the empty catch before SaveData runs, and then
        /// nothing is saved.
        /// </summary>
        public void StoreToSaveFile()
        {
            try
            {
                var data = new StorageData();
                // GetFields() returns public fields only, so the private count constants and the
                // StoryModeProgress property are not visited.
                var fields = GetType().GetFields();

                foreach (var field in fields)
                {
                    // LastSavedField is never saved. The other four fields are written after the
                    // loop from other sources.
                    if (field.Name.Equals("LastSavedField") || field.Name.Equals("ScreenWidth") || field.Name.Equals("ScreenHeight") || field.Name.Equals("IsFullscreen") || field.Name.Equals("IsEasy"))
                        continue;

                    if (field.FieldType.Equals(typeof(int)))
                    {
                        data.StoreValue(field.Name, (int)field.GetValue(this));
                    }
                    else if (field.FieldType.Equals(typeof(string)))
                    {
                        data.StoreValue(field.Name, (string)field.GetValue(this));
                    }
                    else if (field.FieldType.Equals(typeof(float)))
                    {
                        data.StoreValue(field.Name, (float)field.GetValue(this));
                    }
                    else if (field.FieldType.Equals(typeof(bool)))
                    {
                        data.StoreValue(field.Name, (bool)field.GetValue(this));
                    }
                    else if (field.FieldType.Equals(typeof(int[])))
                    {
                        var values = (int[])field.GetValue(this);
                        for (int i = 0; i < values.Length; i++)
                        {
                            data.StoreValue(field.Name + i, values[i]);
                        }
                    }
                    else if (field.FieldType.Equals(typeof(bool[])))
                    {
                        var values = (bool[])field.GetValue(this);
                        for (int i = 0; i < values.Length; i++)
                        {
                            data.StoreValue(field.Name + i, values[i]);
                        }
                    }
                    else if (field.FieldType.Equals(typeof(float[])))
                    {
                        var values = (float[])field.GetValue(this);
                        for (int i = 0; i < values.Length; i++)
                        {
                            data.StoreValue(field.Name + i, values[i]);
                        }
                    }
                    else
                        throw new System.Exception("Unsupported field type");
                }

                data.StoreValue("SoundVolume", SoundModule.Get.UserSoundVolume);
                data.StoreValue("MusicVolume", MusicModule.Get.UserMusicVolume);
                data.StoreValue("VibrationsEnabled", Controller.VibrationsEnabled);
                // BloomEnabled, IsFullscreen and IsEasy are stored as the strings 1 and 0, while
                // loading reads them with GetBoolValue.
                data.StoreValue("BloomEnabled", Configuration.BloomEnabled ? "1" : "0");
                // The screen size comes from the graphics device manager's preferred back buffer,
                // not from the ScreenWidth and ScreenHeight fields.
                data.StoreValue("ScreenWidth", TheGame.Get.graphicsDeviceManager.PreferredBackBufferWidth);
                data.StoreValue("ScreenHeight", TheGame.Get.graphicsDeviceManager.PreferredBackBufferHeight);
                data.StoreValue("IsFullscreen", IsFullscreen ? "1" : "0");
                data.StoreValue("IsEasy", IsEasy ? "1" : "0");
                StorageModule.Get.SaveData(data, false);

            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Any failure here is swallowed. LoadFromStorageData afterwards reads
        /// StorageModule.Get.StorageData.
        /// </summary>
        public void StartLoadingSaveFile()
        {
            try
            {
                StorageModule.Get.LoadData(false);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only LastSavedField is skipped, so ScreenWidth, ScreenHeight, IsFullscreen and IsEasy
        /// are read by the generic paths under the keys the save writes for them. A throw leaves
        /// the remaining fields and the module settings at their earlier values.
        /// </summary>
        public void LoadFromStorageData()
        {
            try
            {
                var data = StorageModule.Get.StorageData;
                var fields = GetType().GetFields();

                foreach (var field in fields)
                {
                    if (field.Name.Equals("LastSavedField"))
                        continue;

                    // Missing keys fall back to the defaults given here: 0, an empty string or
                    // false.
                    if (field.FieldType.Equals(typeof(int)))
                    {
                        field.SetValue(this, data.GetIntValue(field.Name, 0));
                    }
                    else if (field.FieldType.Equals(typeof(string)))
                    {
                        field.SetValue(this, data.GetStringValue(field.Name, ""));
                    }
                    else if (field.FieldType.Equals(typeof(float)))
                    {
                        field.SetValue(this, data.GetFloatValue(field.Name, 0));
                    }
                    else if (field.FieldType.Equals(typeof(bool)))
                    {
                        field.SetValue(this, data.GetBoolValue(field.Name, false));
                    }
                    else if (field.FieldType.Equals(typeof(int[])))
                    {
                        // Arrays are filled in place, so their length comes from the count
                        // constants, not from the save. Extra saved indices are never read, and
                        // missing ones become 0 or false.
                        var values = (int[])field.GetValue(this);
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = data.GetIntValue(field.Name + i, 0);
                        }
                    }
                    else if (field.FieldType.Equals(typeof(float[])))
                    {
                        var values = (float[])field.GetValue(this);
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = data.GetFloatValue(field.Name + i, 0);
                        }
                    }
                    else if (field.FieldType.Equals(typeof(bool[])))
                    {
                        var values = (bool[])field.GetValue(this);
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = data.GetBoolValue(field.Name + i, false);
                        }
                    }
                    else
                        throw new System.Exception("Unsupported field type");

                }

                // These have their own defaults: half volume for sound and music, vibrations on
                // and bloom off.
                SoundModule.Get.UserSoundVolume = data.GetFloatValue("SoundVolume", 0.5f);
                MusicModule.Get.UserMusicVolume = data.GetFloatValue("MusicVolume", 0.5f);
                Controller.VibrationsEnabled = data.GetBoolValue("VibrationsEnabled", true);
                Configuration.BloomEnabled = data.GetBoolValue("BloomEnabled", false);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
