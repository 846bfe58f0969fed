/*
 * Keeps per-level play results in seven parallel static lists, stores them as XML in isolated
 * storage, and exchanges scores and statistics with a remote score server. Initialize builds the
 * one instance; its constructor calls Load, the only place the lists are created, so every static
 * method depends on it having run. UpdateScore, UpdateLost and UpdatePlayed grow the lists when
 * needed, bump the counters, mark the level as not yet sent and call Save. SubmiteStatistic sends
 * the pending rows built by GetStatistic and, on an "ok" reply, StatisticSubmitted flags them as
 * sent. GetBestScores and SubmiteScore post to the server and pass the XML reply to UpdateTable,
 * which fills the high-score screen's collection.
 */
using System;
using System.Collections.Generic;

using System.Text;
using Microsoft.Xna.Framework;

using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;

using System.Security.Cryptography;

using System.Collections.ObjectModel;


namespace Main.Managers
{
    class ScoreManager : GameComponent
    {
        /// <summary>
        /// Set only by Initialize; the score data itself lives in the static lists, not in this
        /// instance.
        /// </summary>
        private static ScoreManager scoreManger = null;

        public ScoreManager(Game game)
            : base(game)
        {
            // Load replaces every list with a fresh one, so each new instance re-reads the saved
            // file and drops unsaved in-memory values.
            Load();
        }

        public static void Initialize(Game game)
        {
            // With a null game nothing is created, and the lists stay null until some instance
            // runs Load.
            if (game == null)
                return;

            scoreManger = new ScoreManager(game);
            game.Components.Add(scoreManger);
        }

        /// <summary>
        /// Writes the 1-based level directly, without growing the lists or saving, so level must
        /// already lie between 1 and scores.Count.
        /// </summary>
        public void SetScore(int level, int score)
        {
            scores[level - 1] = score;
        }
        /// <summary>
        /// These two record the arguments of the latest UpdateScore call and are set before any
        /// check, even when the score is not a record.
        /// </summary>
        public static int LastUpdatedLevel = 0;
        public static int LastUpdatedScore = 0;
        /// <summary>
        /// Counts a win. Returns true only when the score beats the stored one and is positive:
        /// stored 50, score 80 stores 80 and returns true; stored -1, score 0 stores 0 but returns
        /// false.
        /// </summary>
        public static bool UpdateScore(int level, int score, int elapsed_time)
        {
            LastUpdatedLevel = level;
            LastUpdatedScore = score;

            // Pads all lists up to the level. With 3 levels stored and level 5, batch is 2: scores
            // gets -1,-1 and the others 0,0, so index 4 becomes valid. This relies on all seven
            // lists having the same length as scores.
            if (level > scores.Count)
            {
                List<int> tlist = new List<int>();

                var batch = level - scores.Count;
                for (int i = 0; i < batch; i++)
                    tlist.Add(-1);              // not played
                scores.AddRange(tlist);

                tlist = new List<int>();
                for (int i = 0; i < batch; i++)
                    tlist.Add(0);              // 0 times
                // The same tlist is passed to six lists; AddRange copies its elements, so the
                // lists do not share storage.
                times_lost.AddRange(tlist);
                times_win.AddRange(tlist);
                times_played.AddRange(tlist);
                first_time_win.AddRange(tlist);
                level_time.AddRange(tlist);
                submitted.AddRange(tlist);
            }
            times_played[level - 1]++;

            times_win[level - 1]++;
            // Stores the play count at which the first win happened, and 0 while never won. Lose
            // twice and then win: times_played is 3, so first_time_win becomes 3 and never changes
            // again.
            if (first_time_win[level-1] == 0)
                first_time_win[level-1] = times_played[level - 1];

            level_time[level - 1] += elapsed_time;
            // Resetting the flag to 0 queues this level for the next statistics upload.
            submitted[level - 1] = 0;            

            // Because unplayed levels hold -1, any score of 0 or more replaces that marker.
            if (scores[level - 1] < score)                                      // score save if > old score
            {
                scores[level - 1] = score;

                if (score > 0)
                {
                    Save();
                    return true;                                                    // new highscore;
                }
            }

            Save();
            return false;
        }

        /// <summary>
        /// Counts a loss; the stored score is not touched.
        /// </summary>
        public static void UpdateLost(int level, int elapsed_time)
        {
            if (level > scores.Count)
            {
                List<int> tlist = new List<int>();

                var batch = level - scores.Count;
                for (int i = 0; i < batch; i++)
                    tlist.Add(-1);              // not played
                scores.AddRange(tlist);

                tlist = new List<int>();
                for (int i = 0; i < batch; i++)
                    tlist.Add(0);              // 0 times
                times_lost.AddRange(tlist);
                times_win.AddRange(tlist);
                times_played.AddRange(tlist);
                first_time_win.AddRange(tlist);
                level_time.AddRange(tlist);
                submitted.AddRange(tlist);
            }
            times_played[level - 1]++;

            times_lost[level - 1]++;

            level_time[level - 1] += elapsed_time;
            submitted[level - 1] = 0;
            Save();
        }

        /// <summary>
        /// Counts a play that is neither a win nor a loss; only times_played and the time total
        /// change.
        /// </summary>
        public static void UpdatePlayed(int level, int elapsed_time)
        {
            if (level > scores.Count)
            {
                List<int> tlist = new List<int>();

                var batch = level - scores.Count;
                for (int i = 0; i < batch; i++)
                    tlist.Add(-1);              // not played
                scores.AddRange(tlist);

                tlist = new List<int>();
                for (int i = 0; i < batch; i++)
                    tlist.Add(0);              // 0 times
                times_lost.AddRange(tlist);
                times_win.AddRange(tlist);
                times_played.AddRange(tlist);
                first_time_win.AddRange(tlist);
                level_time.AddRange(tlist);
                submitted.AddRange(tlist);
            }
            times_played[level - 1]++;

            level_time[level - 1] += elapsed_time;
            submitted[level - 1] = 0;
            Save();
        }

        /// <summary>
        /// Levels out of range, including 0 and negatives, give -1, the same value as an unplayed
        /// level.
        /// </summary>
        public static int GetScore(int level)
        {
            if (level > 0 && level <= scores.Count)
                return scores[level - 1];
            else
                return -1;
        }

        /// <summary>
        /// Skips the -1 markers. For scores [120, -1, 80] the total is 200.
        /// </summary>
        public static int TotalScore()
        {
            int total = 0;

            for (int i = 0; i < scores.Count; i++)
            {
                if(scores[i]>-1)
                    total += scores[i];
            }

            return total;
        }

        public static String CalculateMD5Hash(String input)
        {
            // step 1, calculate MD5 hash from input
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            // Uses the one shared md5 instance from the static field.
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte with a leading zero, e.g. 10
                // becomes "0a", so the result is 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// A relative name inside the application's isolated store.
        /// </summary>
        private static string FilePath = "scores.xml";

        /// <summary>
        /// The lists are indexed by level minus one and must stay equal in length, since Save and
        /// GetStatistic index all of them with the indices of scores or submitted.
        /// </summary>
        private static List<int> scores;
        private static List<int> times_lost;
        private static List<int> times_win;
        private static List<int> times_played;
        private static List<int> first_time_win;
        private static List<int> level_time;
        /// <summary>
        /// 0 means the level's statistics are pending upload, 1 means they were sent.
        /// </summary>
        private static List<int> submitted;

        private static string game_id = "YOUR_GAME_ID";
        public static string secret_key = "YOUR_SECRET_KEY";
        private static string response = "xml";
        private static string Platform = "O";
        /// <summary>
        /// Uses the environment variable if set, otherwise the built-in default. Trailing slashes
        /// are trimmed and exactly one is added, so "addstat.php" joins cleanly; "host/api//"
        /// becomes "host/api/".
        /// </summary>
        public static string ServerAddress = (Environment.GetEnvironmentVariable("SCORE_SERVER_ADDRESS") ?? "http://highscores.example/").TrimEnd('/') + "/";
        public static string ScreenSize;

        /// <summary>
        /// Set by the screen-taking GetBestScores and by SubmiteScore; UpdateTable and
        /// GetBestScore_RequestSuccessful write into it.
        /// </summary>
        private static MyScreens.HiScoreScreen HighScoreScreen = null;

        private static System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        /// <summary>
        /// As async void it cannot be awaited, and its exceptions are not returned to the caller.
        /// It returns early when there is no connection or no pending row.
        /// </summary>
        public static async void SubmiteStatistic()
        {
            if (Utils.CheckInternet()==false)
                return;

            ScoreRequests req = new ScoreRequests();

            string stat = GetStatistic();

            if (stat == "")
                return;

            // The hash covers the id and the data being sent, combined with secret_key.
            string hash = CalculateMD5Hash(SettingsManager.GUID + stat + ScoreManager.secret_key);

            var parameters = new Dictionary<String,String>();
            parameters["id"] = SettingsManager.GUID;
            parameters["data"] = stat;
            parameters["platform"] = Platform + ScreenSize;
            parameters["hash"] = hash;

            var url = ServerAddress + "addstat.php";
            var webRe = req.ProcessRequest(url, parameters);

            string result = await webRe;

            // On "failed" the rows keep submitted = 0 and are sent again on the next call.
            if (result == "failed")
            {
                // no internet aborting submiting
                return;
            }

            // Any reply other than "ok" leaves the flags unchanged.
            if (result == "ok")
            {
                StatisticSubmitted();
            }            
        }

        /// <summary>
        /// Emits seven fields per pending level: level number, played, lost, won, first-win play,
        /// score, time. Level 2 with 3,1,2,2,150,300 gives "2,3,1,2,2,150,300", and a further
        /// record follows after a comma. Levels whose score is -1 are skipped even if pending.
        /// </summary>
        private static string GetStatistic()
        {
            string content = "";
            // Counts the records written so far, so the separating comma goes only before the
            // second and later records.
            int aa = 0;
            for (int i = 0; i < submitted.Count; i++)
            {
                if (submitted[i] == 0 && scores[i]>=0)
                {
                    if (aa > 0)
                    {
                        content += ",";
                    }
                    content += (i + 1) + ",";
                    content += times_played[i] + ",";
                    content += times_lost[i] + ",";
                    content += times_win[i] + ",";
                    content += first_time_win[i] + ",";
                    content += scores[i] + ",";
                    content += level_time[i] ;

                    aa = aa + 1;
                }
            }
            return content;
        }

        /// <summary>
        /// Fetches the leaderboard for this player. Any exception is caught and ignored.
        /// </summary>
        public static async void GetBestScores(MyScreens.HiScoreScreen hiscore_screen)
        {
            try
            {
                if (Utils.CheckInternet() == false)
                {
                    hiscore_screen.ErrorMsg(0);
                }

                HighScoreScreen = hiscore_screen;

                ScoreRequests req = new ScoreRequests();

                var parameters = new Dictionary<String, String>();
                parameters["id"] = SettingsManager.GUID;
                parameters["name"] = SettingsManager.Name;
                parameters["plarform"] = Platform + ScreenSize;

                // The hash covers the id and name, combined with secret_key.
                parameters["hash"] = CalculateMD5Hash(SettingsManager.GUID + SettingsManager.Name + ScoreManager.secret_key);
                var url = ServerAddress + "getscore.php";
                var webRe = req.ProcessRequest(url,parameters);

                string result = await webRe;

                if (result == "failed" || result==null)
                {
                    hiscore_screen.ErrorMsg(1);
                }

                // fill data

                UpdateTable(result);
                HighScoreScreen.StopWaitingAnim();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each "score" element becomes a PlayerData built from its username, score, created and
        /// data attributes, and data goes into Name. The screen gets a new collection, so earlier
        /// entries are dropped. A missing or non-numeric score makes int.Parse throw.
        /// </summary>
        public static void UpdateTable(string result)
        {
            var asciiBytes = System.Text.Encoding.UTF8.GetBytes(result);
            var stream = new MemoryStream(asciiBytes);
            var reader = XmlReader.Create(stream);

            List<PlayerData> entries = new List<PlayerData>();
            HighScoreScreen.player_data = new ObservableCollection<PlayerData>();
            PlayerData tmp = new PlayerData();

            while (reader.Read())
            {
                switch (reader.Name)
                {
                    case "score":
                        tmp.UniqueUserName = reader["username"];
                        tmp.Score = int.Parse(reader["score"]);
                        tmp.Date = reader["created"];
                        tmp.Name = reader["data"];
                        HighScoreScreen.player_data.Add(tmp);
                        tmp = new PlayerData();
                        break;
                }


            }
            reader.Close();
        }

        /// <summary>
        /// Posts TotalScore and shows the returned table. Error codes passed to the screen are 0
        /// for no connection, 1 for a "failed" reply and -1 for any exception.
        /// </summary>
        public async static void SubmiteScore(MyScreens.HiScoreScreen hiscore_screen)
        {
            try
            {
                if (Utils.CheckInternet() == false)
                {
                    hiscore_screen.ErrorMsg(0);
                    return;
                }

                HighScoreScreen = hiscore_screen;

                ScoreRequests req = new ScoreRequests();

                var parameters = new Dictionary<String, String>();
                parameters["id"] = SettingsManager.GUID;
                parameters["name"] = SettingsManager.Name;
                parameters["plarform"] = Platform + ScreenSize;
                parameters["score"] = TotalScore().ToString();
                // The hash covers the id and the same total sent as "score".
                parameters["hash"] = CalculateMD5Hash(SettingsManager.GUID + TotalScore() + ScoreManager.secret_key);

                var url = ServerAddress + "addscore.php";
                var webRe = req.ProcessRequest(url, parameters);

                string result = await webRe;

                if (result == "failed")
                {
                    hiscore_screen.ErrorMsg(1);

                    return;
                }

                // fill data
                UpdateTable(result);
                // kill waiting sprite
                HighScoreScreen.StopWaitingAnim();
            }
            catch (Exception)
            {
                hiscore_screen.ErrorMsg(-1);
            }
        }


        /// <summary>
        /// Event-based variant: the handler is attached before the request starts, so the reply
        /// reaches GetBestScore_RequestSuccessful.
        /// </summary>
        public static void GetBestScores()
        {
            string result = "";

            string url = ServerAddress + "getscores.php";

            ScoreRequests req = new ScoreRequests();
            req.RequestSuccessful += GetBestScore_RequestSuccessful;
            req.ProcessRequest(url, result);
        }

        public void CreateUser_RequestSuccessful(object sender, ScoreEventArgs e)
        {
        }

        /// <summary>
        /// Chains a leaderboard fetch after a score submission succeeds.
        /// </summary>
        public static void SubmiteScore_RequestSuccessful(object sender, ScoreEventArgs e)
        {
            GetBestScores();
        }
        public static void SubmiteStat_RequestSuccessful(object sender, ScoreEventArgs e)
        {
            // Only the last two characters are checked, so any reply ending in "ok" counts. A
            // reply shorter than two characters makes Substring throw.
            string result = e.result.Substring(e.result.Length - 2, 2);

            if (result == "ok")
            {
                StatisticSubmitted();
            }
        }
        /// <summary>
        /// Marks every pending row as sent, including levels GetStatistic skipped because their
        /// score was -1, then saves.
        /// </summary>
        private static void StatisticSubmitted()
        {
            for (int i = 0; i < submitted.Count; i++)
            {
                if (submitted[i] == 0)
                    submitted[i] = 1;

            }
            Save();
        }

        /// <summary>
        /// Parses the reply the same way as UpdateTable, here through a StringReader, then calls
        /// FillData on the screen.
        /// </summary>
        public static void GetBestScore_RequestSuccessful(object sender, ScoreEventArgs e)
        {
            string result = e.result;

            XmlReader reader = XmlReader.Create(new StringReader(e.result));

            List<PlayerData> entries = new List<PlayerData>();
            HighScoreScreen.player_data = new ObservableCollection<PlayerData>();
            PlayerData tmp = new PlayerData();

            while (reader.Read())
            {
                switch (reader.Name)
                {
                    case "score":
                        tmp.UniqueUserName = reader["username"];
                        tmp.Score = int.Parse(reader["score"]);
                        tmp.Date = reader["created"];
                        tmp.Name = reader["data"];
                        HighScoreScreen.player_data.Add(tmp);
                        tmp = new PlayerData();
                        break;
                }


            }
            reader.Close();

            // fill data

            HighScoreScreen.FillData(entries);
        }
        /// <summary>
        /// Empties all lists first, so a missing file leaves zero levels. Each Level element is
        /// appended in document order: its position, not Num, decides the level. A missing
        /// attribute makes int.Parse throw.
        /// </summary>
        public void Load()
        {
            scores = new List<int>();
            times_lost = new List<int>();
            times_win = new List<int>();
            times_played = new List<int>();
            first_time_win = new List<int>();
            level_time = new List<int>();
            submitted = new List<int>();

            Stream stream;

            var isf = IsolatedStorageFile.GetUserStoreForApplication();

            if (isf.FileExists(FilePath) == false)
            {
                return;
            }

            stream = isf.OpenFile(FilePath, FileMode.Open);

            using (XmlReader reader = XmlReader.Create(stream))
            {
                while (reader.Read())
                {
                    switch (reader.Name)
                    {
                        case "Level":
                            int num = int.Parse(reader["Num"]);
                            int score = int.Parse(reader["Score"]);
                            scores.Add(score);

                            int times_win_i = int.Parse(reader["TimesWin"]);
                            times_win.Add(times_win_i);

                            int times_lost_i = int.Parse(reader["TimesLost"]);
                            times_lost.Add(times_lost_i);

                            int times_played_i = int.Parse(reader["TimesPlayed"]);
                            times_played.Add(times_played_i);

                            int first_time_win_i = int.Parse(reader["FirstTimeWin"]);
                            first_time_win.Add(first_time_win_i);

                            int level_time_i = int.Parse(reader["LevelTime"]);
                            level_time.Add(level_time_i);

                            int submitted_i = int.Parse(reader["Submitted"]);
                            submitted.Add(submitted_i);

                            break;
                    }


                }
                reader.Close();
            }

            stream.Close();

        }

        /// <summary>
        /// FileMode.Create overwrites the file, so each call writes the full state: one Level
        /// element per index, with Num set to the index plus one.
        /// </summary>
        public static void Save()
        {
            IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream stream = file.OpenFile(FilePath, FileMode.Create);

            XmlWriterSettings settings = new XmlWriterSettings();
            XmlWriter writer = XmlWriter.Create(stream, settings);
            writer.WriteStartElement("Scores");

            for (int i = 0; i < scores.Count; i++)
            {
                writer.WriteStartElement("Level");
                writer.WriteAttributeString("Num", (i + 1).ToString());
                writer.WriteAttributeString("Score", scores[i].ToString());
                writer.WriteAttributeString("TimesWin", times_win[i].ToString());
                writer.WriteAttributeString("TimesLost", times_lost[i].ToString());
                writer.WriteAttributeString("TimesPlayed", times_played[i].ToString());
                writer.WriteAttributeString("FirstTimeWin", first_time_win[i].ToString());
                writer.WriteAttributeString("LevelTime", level_time[i].ToString());
                writer.WriteAttributeString("Submitted", submitted[i].ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();

            writer.Close();
            stream.Close();
        }
    }
}
