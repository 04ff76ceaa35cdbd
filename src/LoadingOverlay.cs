/*
 * Starts an async scene load when asked and shows the text. The text then reads "loading "
 * followed by the raw AsyncOperation.progress, refreshed once at start and every frame after.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingOverlay : MonoBehaviour
{
	[SerializeField] private Text loadingText;

	private AsyncOperation async;

	private void Awake()
	{
		loadingText.enabled = false;
	}

	public void LoadScene(string sceneName)
	{
		StartCoroutine(LoadSceneCoroutine(sceneName));
	}

	private IEnumerator LoadSceneCoroutine(string sceneName)
	{
		async = SceneManager.LoadSceneAsync(sceneName);
		loadingText.enabled = true;
		UpdateLoadingText();
		yield return async;
	}

	private void Update()
	{
		UpdateLoadingText();
	}

	private void UpdateLoadingText()
	{
		if (async != null)
		{
			loadingText.text = "loading " + async.progress;
		}
	}
}
