/*
 * Small helpers for the game's visuals and platform calls: sizing sprites and UI graphics to a
 * size in units, setting the alpha of sprites and UI graphics, switching particle emission and
 * start values, the screen resolution closest to the current screen, and the support e-mail.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GameUtils
{
	#region Constants

	private const string SUPPORT_EMAIL_URL = "mailto:support@example.com?subject=Support";

	#endregion


	#region Sprites

	/// <summary>
	/// Scales a sprite's transform so that the sprite is _width by _height units (a negative size
	/// mirrors it). With _isGlobalSize, the size is in world units whatever its parents' scale;
	/// otherwise it is in the units of its parent.
	/// </summary>
	public static void SizeSprite(SpriteRenderer _spriteRenderer, float _width, float _height, bool _isGlobalSize = false)
	{
		Vector2 spriteSize = Vector2.one;
		if (_spriteRenderer.sprite != null)
		{
			Vector3 boundsSize = _spriteRenderer.sprite.bounds.size;
			if (boundsSize.x > 0f && boundsSize.y > 0f)
			{
				spriteSize = new Vector2(boundsSize.x, boundsSize.y);
			}
		}

		float scaleX = _width / spriteSize.x;
		float scaleY = _height / spriteSize.y;

		Transform parent = _spriteRenderer.transform.parent;
		if (_isGlobalSize && parent != null)
		{
			Vector3 parentScale = parent.lossyScale;
			if (parentScale.x != 0f)
			{
				scaleX /= parentScale.x;
			}
			if (parentScale.y != 0f)
			{
				scaleY /= parentScale.y;
			}
		}

		_spriteRenderer.transform.localScale = new Vector3(scaleX, scaleY, _spriteRenderer.transform.localScale.z);
	}

	public static void SetSpriteAlpha(SpriteRenderer _spriteRenderer, float _alpha)
	{
		Color color = _spriteRenderer.color;
		_spriteRenderer.color = new Color(color.r, color.g, color.b, _alpha);
	}

	#endregion


	#region UI graphics

	public static void SizeUIGraphic(Graphic _graphic, float _width, float _height)
	{
		_graphic.rectTransform.sizeDelta = new Vector2(_width, _height);
	}

	public static void SetUIGraphicAlpha(Graphic _graphic, float _alpha)
	{
		Color color = _graphic.color;
		_graphic.color = new Color(color.r, color.g, color.b, _alpha);
	}

	/// <summary>
	/// Gives a graphic _color with its alpha multiplied by _alpha.
	/// </summary>
	public static void SetUIGraphicColorWithCompoundAlpha(Graphic _graphic, Color _color, float _alpha)
	{
		_graphic.color = new Color(_color.r, _color.g, _color.b, _color.a * _alpha);
	}

	#endregion


	#region Particle systems

	public static void SetParticleSystemEmissionEnabled(ParticleSystem _particleSystem, bool _isEnabled)
	{
		ParticleSystem.EmissionModule emission = _particleSystem.emission;
		emission.enabled = _isEnabled;
	}

	public static void SetParticleSystemStartColor(ParticleSystem _particleSystem, Color _color)
	{
		ParticleSystem.MainModule main = _particleSystem.main;
		main.startColor = _color;
	}

	public static void SetParticleSystemStartSize(ParticleSystem _particleSystem, float _size)
	{
		ParticleSystem.MainModule main = _particleSystem.main;
		main.startSize = _size;
	}

	#endregion


	#region Platform

	/// <summary>
	/// The index in Screen.resolutions of the resolution closest to the current screen size, or
	/// -1 if there are none.
	/// </summary>
	public static int GetClosestFitScreenResolutionIndex()
	{
		Resolution[] resolutions = Screen.resolutions;
		int closestIndex = -1;
		float closestDistance = float.MaxValue;

		for (int i = 0; i < resolutions.Length; i++)
		{
			float dx = resolutions[i].width - Screen.width;
			float dy = resolutions[i].height - Screen.height;
			float distance = dx * dx + dy * dy;
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestIndex = i;
			}
		}

		return closestIndex;
	}

	public static void OpenSupportEmail()
	{
		Application.OpenURL(SUPPORT_EMAIL_URL);
	}

	#endregion
}
