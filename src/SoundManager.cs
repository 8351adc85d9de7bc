using System;
using UnityEngine;

/// <summary>
/// The scene's sounds (tag "SoundManager"): one source for the music, one for the ambient loop
/// and one for effects. Music and ambient follow GVar.musicVolume, effects GVar.sfxVolume. Clips
/// are loaded by name from Resources/Audio/.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public enum SoundType
	{
		TimerBeep,
		TimerBeepDeployEnd,
		BattleEndBullets,
		LevelUp,
		ArmorUpgrade,
		BuildBuilding,
		DestroyableStartDestruct,
		UnitReady,
		UnitSelected,
		UnitDeployed,
		WinBattle,
		LoseBattle
	}

	/// <summary>
	/// Set before a scene change that should keep the sound going (next enemy): the next
	/// ForceSilence, or SilenceAmbientAndMusic, is skipped once.
	/// </summary>
	public bool doNotForceSilenceFlag;
	public bool doNotResetAmbientAndMusicFlag;

	/// <summary>Share of the effects volume for the looping sound of a dragged battle card.</summary>
	public float dragBattleCardVolume = 0.5f;

	private AudioSource musicSource;
	private AudioSource ambientSource;
	private AudioSource sfxSource;

	void Awake()
	{
		musicSource = AddSource("Music", true);
		ambientSource = AddSource("Ambient", true);
		sfxSource = AddSource("SFX", false);
	}

	void Start()
	{
		if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Home)
		{
			PlayMusic("Music/Base");
		}
		else
		{
			PlayMusic("Music/BattlePlanning");
		}
		if (GVar.Instance.GetCurrentBase() != null)
		{
			PlayLoop(ambientSource, "Ambient/" + GVar.Instance.GetCurrentBase().terrainType);
		}
		UpdateMusicVolume();
		UpdateAmbientVolume();
	}

	private AudioSource AddSource(string sourceName, bool loop)
	{
		GameObject go = new GameObject(sourceName);
		go.transform.parent = transform;
		AudioSource source = go.AddComponent<AudioSource>();
		source.loop = loop;
		source.playOnAwake = false;
		source.spatialBlend = 0f;
		return source;
	}

	private static AudioClip LoadClip(string clipName)
	{
		return Resources.Load<AudioClip>("Audio/" + clipName);
	}

	private void PlayLoop(AudioSource source, string clipName)
	{
		source.clip = LoadClip(clipName);
		source.Play();
	}

	private void PlayMusic(string clipName)
	{
		PlayLoop(musicSource, clipName);
	}

	public void PlaySFX(SoundType soundType)
	{
		PlaySFX(soundType, -1);
	}

	/// <summary>
	/// Plays an effect once; variant picks one of its numbered clips, -1 the plain one.
	/// </summary>
	public void PlaySFX(SoundType soundType, int variant)
	{
		PlayClipOnce(variant < 0 ? "SFX/" + soundType : "SFX/" + soundType + "_" + variant);
	}

	/// <summary>The effect as a given building makes it (its build or ready sound).</summary>
	public void PlaySFX(Base.BuildingType buildingType, SoundType soundType)
	{
		PlayClipOnce("SFX/" + buildingType + "_" + soundType);
	}

	private void PlayClipOnce(string clipName)
	{
		if (GVar.Instance.sfxVolume <= 0f)
		{
			return;
		}
		sfxSource.PlayOneShot(LoadClip(clipName), GVar.Instance.sfxVolume);
	}

	public string GetBattleCardDragAudioName(BattleCardBase.CardType cardType)
	{
		return "Audio/SFX/BattleCardDrag_" + cardType;
	}

	public void StartBattle()
	{
		PlayMusic("Music/Battle");
	}

	public void WinBattle()
	{
		musicSource.Stop();
		PlaySFX(SoundType.WinBattle);
	}

	public void LoseBattle()
	{
		musicSource.Stop();
		PlaySFX(SoundType.LoseBattle);
	}

	public void StartTutorialAttack()
	{
		PlayMusic("Music/Battle");
	}

	public void EndTutorialAttack()
	{
		PlayMusic("Music/Base");
	}

	public void UpdateMusicVolume()
	{
		musicSource.volume = GVar.Instance.musicVolume;
	}

	public void UpdateAmbientVolume()
	{
		ambientSource.volume = GVar.Instance.musicVolume;
	}

	/// <summary>Music and ambient fade out with the scene change circle; effects go on.</summary>
	public void SilenceAmbientAndMusic()
	{
		if (doNotResetAmbientAndMusicFlag)
		{
			doNotResetAmbientAndMusicFlag = false;
			return;
		}
		musicSource.Stop();
		ambientSource.Stop();
	}

	public void ForceSilence()
	{
		if (doNotForceSilenceFlag)
		{
			doNotForceSilenceFlag = false;
			return;
		}
		musicSource.Stop();
		ambientSource.Stop();
		sfxSource.Stop();
	}
}
