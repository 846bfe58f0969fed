using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
#if RELEASEDEBUG
using Main;
#endif
using System.Collections.Generic;

namespace Main.Managers
{
    public class MusicManager : GameComponent
    {
        static MusicManager audioManager = null;
        static Dictionary<string, SoundEffect> soundList;
        static Song SoundTrackTutorial;
        static Song SoundTrackWin;
        static Song SoundTrackLose;
        static Song SoundTrack;
        static Song Intro;
        static ThemePlayingType theme_playing;

        #region Sounds
        static string[] SoundFiles = {  // Game sounds
                                        "MenuClick", "MenuButtonChange", "MenuExit",
                                        "TutorialScroll", "ShopPurchaseInfo", 
                                        "ShopPurchaseOK",
                                        "ShopPurchaseFailed", "TowerInvade",
                                        // Towers
                                        "TowerUpdate1", "TowerUpdate2",
                                        "TowerUpdate3", "TowerUpdate4",
                                        // Effects
                                        "WeaponTowerCollision", "WeaponTowerCollisionSameTeam", "DTowerShock",
                                        // Super attacks
                                        "FireAsteroid", "IceAsteroid", "ToxicAsteroid", "SuperAttackChange"
                                     };
        #endregion

        #region Constructor
        private MusicManager(Game game)
            : base(game)
        {
            try
            {
                // Sound Effects
                soundList = new Dictionary<string, SoundEffect>();
                for (int i = 0; i < SoundFiles.Length; i++)
                {
                    String name = SoundFiles[i];
                    soundList[name] = game.Content.Load<SoundEffect>("Sounds/" + name);
                    soundList[name].Name = name;
                }
                // Main menu sound track
                Intro = game.Content.Load<Song>("Sounds/menu");
                // Win sound track
                SoundTrackWin = game.Content.Load<Song>("Sounds/Win");
                // Lose sound track
                SoundTrackLose = game.Content.Load<Song>("Sounds/Lose");
                // Game sound track
                SoundTrack = game.Content.Load<Song>("Sounds/main");
                // Game sound track for the tutorial
                SoundTrackTutorial = game.Content.Load<Song>("Sounds/main_tutorial");
            }
            catch (NoAudioHardwareException)
            {
                
            }
        }
        #endregion

        #region Methods

        public static void Initialize(Game game)
        {
            if (game == null)
                return;
            audioManager = new MusicManager(game);
            game.Components.Add(audioManager);
        }

        #region Music methods
        public static void PlaySoundTrack(bool tutorial) // Playing the main soundtrack   
        {
            if (SoundTrack == null || SettingsManager.MusicOn == false) 
                return;
            MediaPlayer.Stop();
            theme_playing = ThemePlayingType.Main;
            if (tutorial == true)
            {
                MediaPlayer.Play(SoundTrackTutorial);
            }
            else
            {
                MediaPlayer.Play(SoundTrack);
            }
            MediaPlayer.IsRepeating = true;
        }

        public static void PlayWin()
        {
            if (SoundTrackWin == null || SettingsManager.SoundOn == false) 
                return;
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Play(SoundTrackWin);
            MediaPlayer.IsRepeating = false;
        }

        public static void PlayLose()
        {
            if (SoundTrackLose == null || SettingsManager.SoundOn == false) 
                return;
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Play(SoundTrackLose);
            MediaPlayer.IsRepeating = false;
        }

        public static void PlayIntro() // Playing menu soundtrack
        {
            if (Intro == null || SettingsManager.MusicOn == false || 
                theme_playing == ThemePlayingType.Intro) 
                return;
            theme_playing = ThemePlayingType.Intro;
            MediaPlayer.Play(Intro);
            MediaPlayer.IsRepeating = true;
        }
        #endregion

        #region Sounds methods
        public static void PlaySoundEffect(string soundName)
        {
            if (audioManager == null || soundList == null || 
                SettingsManager.SoundOn == false) 
                return;
            if (soundList.ContainsKey(soundName))
            {
                soundList[soundName].Play();          
            }
        }

        public static void PlaySoundEffect(string soundName, bool looped, out SoundEffectInstance instance)
        {
            instance = null;
            if (audioManager == null || soundList == null || 
                SettingsManager.SoundOn == false) 
                return;
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    instance = soundList[soundName].CreateInstance();
                    if (instance != null)
                    {
                        instance.IsLooped = looped;   
                        instance.Play();
                    }
                    else
                        return;
                }
                catch (InstancePlayLimitException )
                {
                    return;
                }
            }
        }
        #endregion

        public static void Stop()
        {
            MediaPlayer.Stop();
            theme_playing = ThemePlayingType.Nothing;
        }
        #endregion
    }
}
