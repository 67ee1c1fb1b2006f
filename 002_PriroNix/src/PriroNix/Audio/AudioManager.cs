/*
 * Plays background music and sound effects on AudioSource components that it adds to a host
 * MonoBehaviour's GameObject. The BGM and SFX enabled flags are saved through Save under one key.
 * Init must be called first, with the host, which also runs the fade coroutines. Each BGM name
 * gets its own looping source; PlayBGM fades the current track out and then fades the new one in,
 * and the single routine field lets a new switch stop a running fade. SFX clips are cached by name
 * and played on pooled sources, which are reused when idle. Turning a type off mutes its sources
 * rather than stopping them.
 */
using UnityEngine;
using static PriroNix.ADV;
using System.Collections;
using System.Collections.Generic;

namespace PriroNix.Audio
{
	[System.Serializable]
	public class AudioSetting
	{
		public bool BGMEnabled;
		public bool SFXEnabled;
	}

	public class AudioManager
	{
		/// <summary>
		/// Host whose GameObject receives every AudioSource made here, and which runs the fade
		/// coroutines.
		/// </summary>
		MonoBehaviour monoBehavior;

		/// <summary>
		/// Source that is now playing or fading; it stays null until the first PlayBGM.
		/// </summary>
		AudioSource currentBGM;

		string audioSettingKey;
		AudioSetting setting;

		/// <summary>
		/// Pool of SFX sources; it only grows while playing and is emptied only by UnloadAll.
		/// </summary>
		List<AudioSource> sfxList;
		Dictionary<string, AudioClip> sfxCache;
		Dictionary<string, AudioSource> bgmList;

		public AudioManager()
		{
			
		}

		public void Init(MonoBehaviour inMonoBehavior)
		{
			monoBehavior = inMonoBehavior;
			audioSettingKey = "audioSettingKey";

			// Nothing has been saved yet on first run, so both types start enabled.
			setting = Save.GetData<AudioSetting>(audioSettingKey);
			
			if (setting == null) {
			    setting = new AudioSetting();
			    setting.BGMEnabled = true;
			    setting.SFXEnabled = true;
			}
			
			sfxList = new List<AudioSource>();
			sfxCache = new Dictionary<string, AudioClip>();
			bgmList = new Dictionary<string, AudioSource>();
			routine = null;
		}

		public bool IsAudioEnabled(AudioType type)
		{
			bool returnValue = false;
			
			switch(type)
			{
			    case AudioType.BGM:
			        returnValue = setting.BGMEnabled;
			        break;
			    case AudioType.SFX:
			        returnValue = setting.SFXEnabled;
			        break;
			}
			
			return returnValue;
		}

		public void SetAudio(bool val, AudioType type)
		{
			// set mute if audio is set to false
			bool mute = !val;
			
			switch(type)
			{
				case AudioType.BGM:
				    setting.BGMEnabled = val;

				    // Every loaded BGM source is muted, not only the current one, so a later track
				    // switch keeps the chosen state.
				    foreach(KeyValuePair<string, AudioSource> kv in bgmList)
				    {
				        kv.Value.mute = mute;
				    }

				    break;

				case AudioType.SFX:
				    setting.SFXEnabled = val;
				    
				    int sfxCount = sfxList.Count;

				    for(int i = 0; i < sfxCount; ++i)
				    {
				        sfxList[i].mute = mute;
				    }
				    
				    break;
			}

			// Each SetAudio call writes the setting straight away, so the choice survives a
			// restart.
			SaveSetting();
		}

		public void ToggleAudio() 
		{
			// Each flag flips on its own: with BGM on and SFX off, the result is BGM off and SFX
			// on.
			SetAudio(!setting.BGMEnabled, AudioType.BGM);
			SetAudio(!setting.SFXEnabled, AudioType.SFX);
		}

		// Load and Cache Audio --------------------------------------------------
		public void LoadAudio(string name, string path, AudioType type)
		{
			switch(type)
			{
			    case AudioType.BGM:
			        // A duplicate name is ignored; a clip that is not found leaves the name
			        // unregistered, so PlayBGM returns false for it.
			        if(!bgmList.ContainsKey(name))
			        {
			            AudioClip bgmClip = GetAudioClip(path);
			            
						if (bgmClip != null)
						{
						    AudioSource source = GetAudioSource(AudioType.BGM);
						    
							source.clip = bgmClip;
						    
							bgmList.Add(name, source);
						}
			        }
			        break;
			    case AudioType.SFX:
			        // Once a name is cached, later loads under that name are ignored, even with a
			        // different path.
			        if(!sfxCache.ContainsKey(name))
			        {
			            AudioClip clip = GetAudioClip(path);
			            
			            sfxCache.Add(name, clip);
			        }
			        break;
			}
		}
		
		// PLayback

		public bool PlayBGM(string name, float fadeDuration)
		{
			bool returnValue = false;

			if(bgmList.ContainsKey(name))
			{
			    AudioSource bgm = bgmList[name];
				
			    // The first track fades straight in; after that, the current track fades out and
			    // that fade then starts the new one.
			    if(currentBGM == null)
			    {
					PlayNewBgm(bgm, fadeDuration);
			    }
			    else
			    {
					// Stopping the running fade keeps two coroutines from changing the volume at
					// the same time.
					if(routine != null) {
						monoBehavior.StopCoroutine(routine);
					}

					routine = monoBehavior.StartCoroutine(FadeOutBGM(bgm, fadeDuration));
			    }

			    returnValue = true;
			}

			return returnValue;
		}
		
		void PlayNewBgm(AudioSource bgm, float duration) 
		{
			currentBGM = bgm;
			currentBGM.Play();

			if(routine != null) {
				monoBehavior.StopCoroutine(routine);
			}

			routine = monoBehavior.StartCoroutine(FadeInBGM(duration));
		}

		Coroutine routine;
		/// <summary>
		/// The duration is the wait per 0.1 step, not the total: a duration of 0.2 gives about ten
		/// steps, which is roughly 2 seconds.
		/// </summary>
		IEnumerator FadeInBGM(float duration)
		{
			currentBGM.volume = 0.0f;
			
			while(currentBGM.volume < 1.0f)
			{
			    currentBGM.volume += 0.1f;
			    yield return new WaitForSeconds(duration);
			}
		}

		IEnumerator FadeOutBGM(AudioSource bgm, float duration)
		{
			// The volume jumps to full before fading, whatever it was; once it reaches zero,
			// PlayNewBgm starts the new track and its fade-in, which replaces routine.
			currentBGM.volume = 1.0f;
			
			while(currentBGM.volume > 0.0f)
			{
			    currentBGM.volume -= 0.1f;
			    yield return new WaitForSeconds(duration);
			}
			
			currentBGM.Stop();
			PlayNewBgm(bgm, duration);
		}

		public void ResumeBGM()
		{
			if(currentBGM != null)
			{
				currentBGM.UnPause();
			}
		}

		public void PauseBGM()
		{
			if(currentBGM != null)
			{	
			    currentBGM.Pause();
			}
		}

		public void StopBGM()
		{
			if(currentBGM != null)
			{	
			    currentBGM.Stop();
			}
		}

		public bool PlaySFX(string name)
		{
			bool returnValue = false;

			if(sfxCache.ContainsKey(name))
			{
				AudioClip clip	= sfxCache[name];
				AudioSource source = null;

				// The first source that is not playing is reused; a new source is added only when
				// all of them are busy.
				foreach(AudioSource s in sfxList)
				{
				    if(!s.isPlaying)
				    {
				        source = s;
				        break;
				    }
				}

				if(source == null)
				{
				    source = GetAudioSource(AudioType.SFX);
				    sfxList.Add(source);
				}
				
				// Setting the clip lets StopSFX find the sources that belong to a name by
				// comparing clips.
				source.clip = clip;

				source.PlayOneShot(clip);

				returnValue = true;
			}

			return returnValue;
		}

		public bool StopSFX(string name)
		{
			bool returnValue = false;

			if(sfxCache.ContainsKey(name))
			{
			    AudioClip clip = sfxCache[name];

			    foreach(AudioSource source in sfxList)
			    {
			        if(clip == source.clip && source.isPlaying)
			        {
			            source.Stop();
			        }
			    }

				// Returns true for any cached name, even when no source was playing it.
				returnValue = true;
			}

			return returnValue;
		}
	
		/// <summary>
		/// Sources are stopped and forgotten, but their components stay on the host GameObject; the
		/// clip cache is emptied as well.
		/// </summary>
		public void UnloadAll()
		{
			foreach(KeyValuePair<string, AudioSource> kv in bgmList)
			{
			    kv.Value.Stop();
			}

			int sfxCount = sfxList.Count;

			for(int i = 0; i < sfxCount; ++i)
			{
				sfxList[i].Stop();
			}

			bgmList.Clear();
			sfxList.Clear();
			sfxCache.Clear();
		}

		/// <summary>
		/// The host forwards the Unity callbacks here; pausing or losing focus pauses only the
		/// current BGM and leaves SFX sources alone.
		/// </summary>
		public void OnApplicationPause(bool paused) 
		{
			EnableAudio(!paused);
		}

		public void OnApplicationFocus(bool focused) 
		{
			EnableAudio(focused);
		}

		void EnableAudio(bool val)
		{
			if (val) {
				ResumeBGM();
			} else {
				PauseBGM();
			}
		}

		void SaveSetting()
		{
			Save.SetData<AudioSetting>(audioSettingKey, setting);
		}
		
		AudioClip GetAudioClip(string path)
		{
			// The path is relative to the Audio folder under Resources: "theme" loads
			// "Audio/theme".
			return Resources.Load<AudioClip>("Audio/" + path);
		}

		AudioSource GetAudioSource(AudioType type)
		{
			// Each call adds a new component to the host rather than reusing one.
			AudioSource returnValue = monoBehavior.gameObject.AddComponent<AudioSource>();

			returnValue.volume = 1.0f;
			returnValue.playOnAwake = false;
			
			switch(type)
			{
			    case AudioType.BGM:
			        // Mute follows the current setting, so sources created after a type was turned
			        // off begin muted.
			        returnValue.mute = !setting.BGMEnabled;
			        
			        returnValue.loop = true;
			        break;
			    case AudioType.SFX:
			        returnValue.mute = !setting.SFXEnabled;
			        
			        returnValue.loop = false;
			        break;
			}

			return returnValue;
		}
	}
}
