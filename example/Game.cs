// Part of the start: the boot scene (GameManager, SoundManager, WebServices, SocketController, main camera) and the
// prefabs GameManager loads, built out of the real classes in src/. Tests boot the game through this same code.
using System;
using System.Collections.Generic;
using System.Reflection;
using CasinoGames;
using UnityEngine;
using static Example.Builder;

namespace Example
{
    public static class Game
    {
        /// <summary>
        /// Starts the game as a fresh player process would: clears the host, points WebConstants at the server,
        /// builds the prefabs and the boot scene and wakes it. Frames run from the caller (RunConsole or a test).
        /// </summary>
        public static void Boot(string serverAddress, string persistentDataPath = null)
        {
            StandInHost.Reset(persistentDataPath);
            ResetStatics();
            ResetArt();
            string address = serverAddress.TrimEnd('/');
            WebConstants.API_URL = address;
            WebConstants.SOCKET_URL = "ws" + address.Substring(4) + "/socket";

            // Prefabs are assets: they lie under an inactive holder and never wake themselves.
            GameObject prefabs = Obj("Prefabs", null, false);
            GameObject timer = Obj("Timer", prefabs.transform);
            timer.AddComponent<TimerScript>();

            var scenes = new List<GameManager.SceneData>();
            scenes.Add(new GameManager.SceneData { sceneName = Scenes.MainMenu, scenePrefab = MainMenuScene.Build(prefabs.transform) });
            foreach (Scenes scene in Enum.GetValues(typeof(Scenes)))
            {
                if (scene != Scenes.MainMenu)
                    scenes.Add(new GameManager.SceneData { sceneName = scene, scenePrefab = GameScene.Build(scene, prefabs.transform) });
            }

            GameObject cameraObject = Obj("Main Camera", null, false);
            cameraObject.tag = "MainCamera";
            Camera camera = cameraObject.AddComponent<Camera>();

            GameObject gameManagerObject = Obj("GameManager", null, false);
            GameManager gameManager = gameManagerObject.AddComponent<GameManager>();
            Set(gameManager, "_scenePrefabList", scenes);
            Set(gameManager, "_cam", camera);
            Set(gameManager, "timerPrefab", timer);
            gameManager.settingsData = new SettingsData();

            GameObject soundObject = Obj("SoundManager", null, false);
            SoundManager soundManager = soundObject.AddComponent<SoundManager>();
            soundManager.sounds = new List<SoundManager.SoundData>();
            foreach (SoundTypes type in Enum.GetValues(typeof(SoundTypes)))
            {
                soundManager.sounds.Add(new SoundManager.SoundData { soundType = type, clip = BlankClip(type.ToString(), type == SoundTypes.wheelRotate ? 3f : 0.5f) });
            }
            soundManager.numberClips = new AudioClip[38];
            for (int i = 0; i < soundManager.numberClips.Length; i++)
            {
                soundManager.numberClips[i] = BlankClip("Number" + i);
            }

            GameObject webServices = Obj("WebServices", null, false);
            webServices.AddComponent<WebServices>();
            GameObject socketController = Obj("SocketController", null, false);
            socketController.AddComponent<SocketController>();

            cameraObject.SetActive(true);
            soundObject.SetActive(true);
            webServices.SetActive(true);
            socketController.SetActive(true);
            gameManagerObject.SetActive(true);
        }

        /// <summary>
        /// A new player process starts with empty statics; tests boot several times in one process, so the
        /// singletons and the cached player record are cleared here.
        /// </summary>
        private static void ResetStatics()
        {
            foreach (Type type in typeof(GameManager).Assembly.GetTypes())
            {
                FieldInfo field = type.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null && !field.IsInitOnly && !field.IsLiteral)
                    field.SetValue(null, null);
            }
            typeof(PlayerDataManager).GetField("_playerData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            PlayerDataManager.IS_LOGED_IN = false;
        }
    }
}
