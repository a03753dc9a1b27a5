/*
 * Keeps one scene loader alive across scenes that hides each scene change behind a full-screen
 * colour fade and remembers which scenes were visited so the player can go back. A load starts an
 * async scene load that is held before activation. Each OnGUI call darkens the screen, lets the
 * new scene activate once the screen is fully covered, then fades back out. The sceneLoaded
 * callback clears the pending load and updates the history, which GoBack walks backwards. For
 * LoadSceneAsync, the fade waits until SwitchScene is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using ZalveTia;

namespace ZalveTia
{
	/// <summary>
	/// Scene lodaer.
	/// </summary>
	public class SceneLoader : MonoBehaviour
{
		private static SceneLoader instance = null;

		/// <summary>
		/// Static settings for the fade. FadeSpeed is read only in Awake, so it must be set before
		/// the first use of Instance. FadeColor is checked again at the start of each fade.
		/// </summary>
		public static Color FadeColor = Color.black;
		public static float FadeSpeed = 1.0f;
		private float fadeSpeed = 1.25f;
		private Color fadeColor = Color.black;

		private AsyncOperation operation;
		private Texture2D fadeOutTexture;
		// 1:in, -1:out, 0:none

		private float alpha = 0;
		private int fadeDirection;
		/// <summary>
		/// When true, OnGUI does not start the fade by itself, so the loaded scene stays held until
		/// SwitchScene is called.
		/// </summary>
		private bool waitAsyncOperation = false;

		/// <summary>
		/// Visit history, oldest scene first. The last entry is the scene now shown.
		/// </summary>
		private List<string> sceneList = new List<string>();

		/// <summary>
		/// Stays non-null while a load is pending; further load requests are ignored until
		/// sceneLoaded sets it back to null.
		/// </summary>
		private string SceneName = null;

		public static SceneLoader Instance
		{
			get
			{
				if (instance == null)
				{
					// Unity runs Awake inside AddComponent, so the texture, the sceneLoaded hook
					// and DontDestroyOnLoad are set up before the instance is returned.
					GameObject obj = new GameObject();
					obj.name = "SceneLoader";
					instance = obj.AddComponent<SceneLoader>();
				}

				return instance;
			}
		}


		
		/// <summary>
		/// Loads the scene.
		/// </summary>
		/// <param name="sceneName">Scene name.</param>
		public static void LoadScene(string sceneName)
		{
			Instance._LoadScene(sceneName);
		}



		/// <summary>
		/// Loads the scene asyncronous.
		/// </summary>
		/// <returns>The scene async.</returns>
		/// <param name="sceneName">Scene name.</param>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Instance._LoadSceneAsync(sceneName);
		}


		/// <summary>
		/// Switchs the scene.
		/// </summary>
		public static void SwitchScene()
		{
			Instance._SwitchScene();
		}


		/// <summary>
		/// Goes back to the previous scene.
		/// </summary>
		public static void GoBack()
		{
			Instance._GoBack();
		}



		/// <summary>
		/// Raises the GU event.
		/// </summary>
		void OnGUI()
		{
			if (fadeDirection == 0)
			{
				if ((operation != null) && !waitAsyncOperation)
				{
					BeginFade();
				}
				
			}
			else
			{
				
				// With FadeSpeed 0.5, fadeSpeed is 2, so alpha goes from 0 to 1 in about 0.5
				// seconds of frames. The clamp lets the exact 1 and 0 checks below succeed.
				alpha += fadeSpeed * fadeDirection * Time.deltaTime;
				alpha = Mathf.Clamp01(alpha);
				
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
				// A negative depth draws this overlay above other OnGUI content.
				GUI.depth = -1000;
				
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
				
				if ((alpha == 1) && (fadeDirection == 1))
				{
					// The new scene may activate only once the screen is fully covered, and then
					// the fade reverses.
					operation.allowSceneActivation = true;
					operation = null;

					fadeDirection = -1;
				}

				if ((alpha == 0) && (fadeDirection == -1))
				{
					fadeDirection = 0;
				}
			}
		}


		void _LoadScene(string sceneName)
		{
			if (SceneName == null)
			{
				SceneName = sceneName;
				waitAsyncOperation = false;
				
				StartCoroutine(LoadScene());
			}
		}



		AsyncOperation _LoadSceneAsync(string sceneName)
		{
			if (SceneName == null)
			{
				SceneName = sceneName;
				waitAsyncOperation = true;

				StartCoroutine(LoadScene());

				// StartCoroutine runs LoadScene up to its first yield before returning, so
				// operation is already set here.
				return operation;
			}

			return null;
		}


		void _SwitchScene()
		{
			BeginFade();
		}

		IEnumerator LoadScene()
		{
			operation = SceneManager.LoadSceneAsync(SceneName);
			// Prevent the scene from loading until activation is allowed.
			operation.allowSceneActivation = false;

			yield return operation;
		}



		/// <summary>
		/// Goes the back.
		/// </summary>
		void _GoBack()
		{
			// This needs a previous scene. For [A, B, C] it drops C, takes B and removes B too,
			// because sceneLoaded adds B back when it arrives, giving [A, B].
			if (sceneList.Count > 1)
			{
				sceneList.RemoveAt(sceneList.Count - 1);

				string sceneName = sceneList[sceneList.Count - 1];
				sceneList.RemoveAt(sceneList.Count - 1);
				_LoadScene(sceneName);
			}
		}



		void Awake()
		{
			// FadeSpeed is a duration in seconds: 0.8 gives a rate of 1.25 per second. Zero or
			// negative values fall back to 1 second.
			fadeSpeed = FadeSpeed > 0.0f ? (1.0f / FadeSpeed) : 1.0f;
			fadeOutTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			fadeColor = FadeColor;
			fadeOutTexture.SetPixel(0, 0, fadeColor);
			fadeOutTexture.SetPixel(1, 0, fadeColor);
			fadeOutTexture.SetPixel(0, 1, fadeColor);
			fadeOutTexture.SetPixel(1, 1, fadeColor);
			fadeOutTexture.Apply();

			SceneManager.sceneLoaded += SceneManager_sceneLoaded;

			DontDestroyOnLoad(gameObject);
		}


		void BeginFade()
		{
			// The texture is rebuilt only when FadeColor has changed since the last fade.
			if (fadeColor != FadeColor)
			{
				fadeColor = FadeColor;

				fadeOutTexture.SetPixel(0, 0, fadeColor);
				fadeOutTexture.SetPixel(1, 0, fadeColor);
				fadeOutTexture.SetPixel(0, 1, fadeColor);
				fadeOutTexture.SetPixel(1, 1, fadeColor);
				fadeOutTexture.Apply();
			}

			fadeDirection = 1;
		}




		int GetSceneIndex(string sceneName)
		{
			for (int i = 0; i < sceneList.Count; i++)
			{
				if (sceneList[i] == sceneName)
				{
					return i;
				}
			}

			return -1;
		}





		void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
		{
			// Additive loads leave both the pending state and the history alone.
			if (mode == LoadSceneMode.Single)
			{
				SceneName = null;

				int index = GetSceneIndex(scene.name);

				if (index == -1)
				{
					sceneList.Add(scene.name);
				}
				else
				{
					// Returning to a scene already in the list cuts everything after it: loading B
					// with [A, B, C] gives index 1 and removes 1 entry, leaving [A, B].
					int removeCount = sceneList.Count - (index + 1);
					if (removeCount > 0)
					{
						sceneList.RemoveRange(index + 1, removeCount);
					}
				}
			}
		}


		

		
	}
}
