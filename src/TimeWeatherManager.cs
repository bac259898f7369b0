using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeWeatherManager : MonoBehaviour
{
	[Serializable]
	public class Preset
	{
		public int     UniqueId;
		public string  Description;

		// sky dome
		public Texture SkyDomeTexture;
		public float   DomeBottomRadius;		// radius of bottom (cylindrical) part of the dome
		public float   DomeTopRadius;			// radius of top button (cylindrical) part of the dome
		public float   DomeHeight;				// height of the dome
		public float   DomeFogHeight;			// fog height
		public float   DomeFogWidth;			// width of fog ring
		public int     DomeSegmentsPerSide;		// segmentation of the dome
		public bool    DomeRoundedCap;			// should the top look like a sphere from inside?
		public Color   DomeTopCenterColor;		// color of the top center
		public Color   DomeCylTopColor;			// color of the top of the cylindrical part of the dome
		public Color   DomeCylBottomColor;		// color of the bottom of the cylindrical part of the dome (where the fog is)
		public float   FogExp;					// exponent used for interpolation of fog parameters
		public float   FogAlphaTopClose;		// fog alpha at the top
		public float   FogAlphaTopFar;			// fog alpha at the top
		public float   FogAlphaBottomClose;		// fog alpha at the bottom
		public float   FogAlphaBottomFar;		// fog alpha at the bottom

		// lights and ambient light
		public Vector3 MainLightDir;			// direction of the main light
		public Color   MainLightColor;			// color of the main light
		public float   MainLightIntensity;		// intensity of the main light
		public float   MainLightShadow;			// strength of the shadow cast by the main light
		public Vector3 AuxLightDir;				// direction of the aux light
		public Color   AuxLightColor;			// color of the aux light
		public float   AuxLightIntensity;		// intensity of the aux light
		public Color   AmbientLightColor;		// color of the ambient light (render settings)

		// water
		public Color   WaterMainColor;			// color of the water (alpha will determine how much you can see the ground underneath)
		public Color   WaterSpecColor;			// the specular color of the water (alpha will determine how much reflects the environment)
		public float   WaterShininess;			// the shininess of the water

		// atmosphere
		public int     Clouds;					// -1 = no cloud; >= 0: intensity
		public float   Rain;					// -1 = no rain; >= 0: intensity
		public float   Snow;					// -1 = no snow; >= 0: intensity
		public float   Lightning;				// -1 no lightning; >= 0: intensity

		public Preset() { }

		public Preset(int uniqueId, string decription)
		{
			UniqueId    = uniqueId;
			Description = decription;
		}
	}

	[Serializable]
	public class ThunderSound
	{
		public AudioClip Clip;
		[Range(0, 1)] public float Volume;
		[Range(-1, 1)] public int  Side = 0;
		[Range(0, 2)] public int   Dist = 0;
		/// <summary>
		/// This counts how many times the sound has played, so the least used matching sound is
		/// picked next.
		/// </summary>
		[HideInInspector] public int NumPlays = 0;
	}

	// materials
	public MeshFilter SkyDome;
	public MeshFilter[] SkyDomeFogs;

	// sky dome
	public float DomeBottomRadius            = 16000.0f;
	public float DomeTopRadius               = 12000.0f;
	public float DomeHeight                  = 12000.0f;
	public float DomeFogHeight               = 2000.0f;
	public float DomeFogWidth                = 4000.0f;
	public int   DomeSegmentsPerSide         = 6;
	public bool  DomeRoundedCap              = true;
	public Color DomeTopCenterColor          = Color.blue;
	public Color DomeCylTopColor             = Color.blue;
	public Color DomeCylBottomColor          = Color.cyan;
	[Range(0.1f, 2.0f)] public float FogExp               = 1.0f;
	[Range(0.0f, 1.0f)] public float FogAlphaTopClose     = 0.5f;
	[Range(0.0f, 1.0f)] public float FogAlphaTopFar       = 1.0f;
	[Range(0.0f, 1.0f)] public float FogAlphaBottomClose  = 0.1f;
	[Range(0.0f, 1.0f)] public float FogAlphaBottomFar    = 0.5f;

	// lights
	public Light MainLight;
	public Light AuxLight;

	// the water
	public MeshRenderer Water;

	// particle systems
	public ParticleSystem[] Clouds;				// -1 = no cloud; >= 0: intensity
	public ParticleSystem Rain;					// null: no rain; non-null: intensity
	public float RainRefTime    = 1.0f;			// at 1, the rain should "catch up" with the camera within 1 second
	public float RainRefSpeed   = 100;			// +/- the speed under which the rain should be displaced in world space
	[Range(0, 1)] public float RainSoundVolume = 0.2f;
	public AudioClip RainSoundClip;

	public ParticleSystem Snow;					// -1 = no snow; >= 0: intensity
	public float SnowRefTime    = 2.0f;			// at 1, the snow should "catch up" with the camera within 1 second
	public float SnowRefSpeed   = 15;			// +/- the speed under which the snow should be displaced in world space
	public ParticleSystem Lightning;			// null: no lightning		; non-null: intensity
	public ThunderSound[] ThunderSounds;

	// presets
	[HideInInspector] public List<Preset> TimeWeatherPresets;

	// private/internal
	Preset  crtPreset                    = null;
	float   flashLightningTimer          = 0.0f;	// how long does it last the flash after a lightning bolt
	float   coolOffTimerThunder          = 0.0f;	// how long do we cool off from the last thunder
	/// <summary>
	/// This buffer is reused for reading lightning particles, to avoid allocating one every frame.
	/// </summary>
	ParticleSystem.Particle[] particlesLightning = new ParticleSystem.Particle[16];

	// used only for Inspector utilities
	float lastFogExp, lastFogAlphaTopClose, lastFogAlphaTopFar, lastFogAlphaBottomClose, lastFogAlphaBottomFar;
	
	void Reset(bool skyDome, bool skyDomeFogs)
	{
		// The dome is built square in plan, with four sides of DomeSegmentsPerSide segments each,
		// so 6 per side gives 24 segments around.
		int segs = DomeSegmentsPerSide * 4;
		if (skyDome)
			ConstructSkyDome(segs);

		if (skyDome || skyDomeFogs)
		{
			int numLayers = SkyDomeFogs.Length;
			for (int i = 0; i < numLayers; i++)
			{
				// Layer i of n uses i/n, so the first layer gets the full fog width and the widest
				// spread, and later ones shrink. With 4 layers the widths are 100%, 75%, 50% and
				// 25% of DomeFogWidth.
				float lerpExp = (float)i / numLayers;
				// FogExp bends how the alphas move from the close values to the far values across
				// the layers. At 1 the step is linear; below 1 the layers reach the far alpha
				// sooner.
				float lerp    = Mathf.Pow(lerpExp, FogExp);
				ConstructSkyDomeFog(segs, SkyDomeFogs[i].mesh, DomeFogWidth * (1.0f - lerpExp),
									Mathf.Lerp(FogAlphaTopClose, FogAlphaTopFar, lerp),
									Mathf.Lerp(FogAlphaBottomClose, FogAlphaBottomFar, lerp));
			}
		
			lastFogExp = FogExp;
			lastFogAlphaTopClose = FogAlphaTopClose;
			lastFogAlphaTopFar = FogAlphaTopFar;
			lastFogAlphaBottomClose = FogAlphaBottomClose;
			lastFogAlphaBottomFar = FogAlphaBottomFar;
		}
	}

	// set the camera
	public void OnCameraMove(Camera camera)
	{
		Vector3 camPos = camera.transform.position;
		Vector3 crtPos = transform.position;
		Vector3 newPos = new Vector3(camPos.x, crtPos.y, camPos.z);
		transform.position = newPos;

		// based on the current preset, move stuff around the camera
		if (crtPreset != null)
		{
			// clouds displaces around the camera
			if (crtPreset.Clouds >= 0)
			{
				// The displacement is ten times the camera's speed, so the clouds lead ahead of
				// the motion. It is capped at DomeBottomRadius so they never land outside the
				// dome. A zero deltaTime, such as when paused, gives no offset and avoids dividing
				// by zero.
				Vector3 camSpeed = Time.deltaTime > 0.0f ? 10.0f * (newPos - crtPos) / Time.deltaTime : Vector3.zero;
				float speedMagnitude = camSpeed.magnitude;
				if (speedMagnitude > DomeBottomRadius)
					camSpeed *= DomeBottomRadius / speedMagnitude;

				// Clouds holds an index into the Clouds array, so it must be below Clouds.Length
				// whenever it is 0 or more.
				ParticleSystem ps = Clouds[crtPreset.Clouds];
				newPos.y = ps.transform.position.y;
				ps.transform.position = newPos + camSpeed;
			}

			// rain displaces around the camera
			if (crtPreset.Rain > 0.0f)
			{
				// Emitters sit where the camera will be after RainRefTime seconds and are lifted
				// by RainRefSpeed, so drops falling at that speed reach the camera's path. At the
				// defaults the rain sits 100 units up plus one second of camera travel.
				Rain.transform.position = camPos + RainRefTime * (camera.velocity + RainRefSpeed * Vector3.up);
			}

			// snow displaces around the camera
			if (crtPreset.Snow > 0.0f)
			{
				Snow.transform.position = camPos + SnowRefTime * (camera.velocity + SnowRefSpeed * Vector3.up);
			}
		}
	}

	#region Preset modification utility functions
	// modify preset from current global settings (so I can put here all the preset values from Inspector)
	public void ModifyPreset(Preset preset)
	{
		// sky dome
		preset.SkyDomeTexture      = SkyDome.renderer.sharedMaterial.mainTexture;
		preset.DomeBottomRadius    = DomeBottomRadius;
		preset.DomeTopRadius       = DomeTopRadius;
		preset.DomeHeight          = DomeHeight;
		preset.DomeFogHeight       = DomeFogHeight;
		preset.DomeFogWidth        = DomeFogWidth;
		preset.DomeSegmentsPerSide = DomeSegmentsPerSide;
		preset.DomeRoundedCap      = DomeRoundedCap;
		preset.DomeTopCenterColor  = DomeTopCenterColor;
		preset.DomeCylTopColor     = DomeCylTopColor;
		preset.DomeCylBottomColor  = DomeCylBottomColor;
		preset.FogExp              = FogExp;
		preset.FogAlphaTopClose    = FogAlphaTopClose;
		preset.FogAlphaTopFar      = FogAlphaTopFar;
		preset.FogAlphaBottomClose = FogAlphaBottomClose;
		preset.FogAlphaBottomFar   = FogAlphaBottomFar;

		// lights
		preset.MainLightDir        = MainLight.transform.forward;
		preset.MainLightColor      = MainLight.color;
		preset.MainLightIntensity  = MainLight.intensity;
		preset.MainLightShadow     = MainLight.shadowStrength;
		preset.AuxLightDir         = AuxLight.transform.forward;
		preset.AuxLightColor       = AuxLight.color;
		preset.AuxLightIntensity   = AuxLight.intensity;
		preset.AmbientLightColor   = RenderSettings.ambientLight;

		// water
		preset.WaterMainColor      = Water.sharedMaterial.GetColor("_Color");
		preset.WaterSpecColor      = Water.sharedMaterial.GetColor("_SpecColor");
		preset.WaterShininess      = Water.sharedMaterial.GetFloat("_Shininess");

		// atmosphere
		preset.Clouds              = -1;
		for (int i = 0; i < Clouds.Length; i++)
		{
			if (Clouds[i].gameObject.activeSelf)
			{
				preset.Clouds = i;
				break;
			}
		}
		// An inactive system is stored as -1. An active one stores its emission rate, so a rate of
		// 0 saves as "off" when the preset is applied.
		preset.Rain                = Rain.gameObject.activeSelf ? Rain.emissionRate : -1;
		preset.Snow                = Snow.gameObject.activeSelf ? Snow.emissionRate : -1;
		preset.Lightning           = Lightning.gameObject.activeSelf ? 1 : -1;
	}

	// activate the preset, based on time and weather
	public void ApplyPreset(Preset preset, bool inGame = false)
	{
		// sky dome
		SkyDome.renderer.sharedMaterial.mainTexture      = preset.SkyDomeTexture;
		SkyDomeFogs[0].renderer.sharedMaterial.mainTexture  = preset.SkyDomeTexture;
		DomeBottomRadius    = preset.DomeBottomRadius;
		DomeTopRadius       = preset.DomeTopRadius;
		DomeHeight          = preset.DomeHeight;
		DomeFogHeight       = preset.DomeFogHeight;
		DomeFogWidth        = preset.DomeFogWidth;
		DomeSegmentsPerSide = preset.DomeSegmentsPerSide;
		DomeRoundedCap      = preset.DomeRoundedCap;
		DomeTopCenterColor  = preset.DomeTopCenterColor;
		DomeCylTopColor     = preset.DomeCylTopColor;
		DomeCylBottomColor  = preset.DomeCylBottomColor;
		FogExp              = preset.FogExp;
		FogAlphaTopClose    = preset.FogAlphaTopClose;
		FogAlphaTopFar      = preset.FogAlphaTopFar;
		FogAlphaBottomClose = preset.FogAlphaBottomClose;
		FogAlphaBottomFar   = preset.FogAlphaBottomFar;
		// The meshes are rebuilt only in game. Editor calls change the fields but keep the current
		// meshes until Reset runs.
		if (inGame)
			Reset(true, true);

		// lights
		MainLight.transform.forward  = preset.MainLightDir;
		MainLight.color              = preset.MainLightColor;
		MainLight.intensity          = preset.MainLightIntensity;
		MainLight.shadowStrength     = preset.MainLightShadow;
		AuxLight.transform.forward   = preset.AuxLightDir;
		AuxLight.color               = preset.AuxLightColor;
		AuxLight.intensity           = preset.AuxLightIntensity;
		RenderSettings.ambientLight  = preset.AmbientLightColor;

		// water
		Water.sharedMaterial.SetColor("_Color", preset.WaterMainColor);
		Water.sharedMaterial.SetColor("_SpecColor", preset.WaterSpecColor);
		Water.sharedMaterial.SetFloat("_Shininess", preset.WaterShininess);

		// atmosphere
		for (int i = 0; i < Clouds.Length; i++)
		{
			ParticleSystem ps = Clouds[i];
			if (preset.Clouds == i)
			{
				if (!ps.gameObject.activeSelf)
					ps.gameObject.SetActive(true);

				// Pre-warming by half a duration means the effect appears already under way
				// instead of starting empty.
				ps.Simulate(ps.duration * 0.5f, true, true);
				ps.Play(true);
			}
			else if (ps.gameObject.activeSelf)
			{
				ps.Clear(true);
				ps.Stop(true);
				ps.gameObject.SetActive(false);
			}
		}

		// Rain, snow and lightning all share one path. A value above 0 turns the system on; 0 or
		// -1 turns it off.
		for (int i = 0; i < 3; i++)
		{
			float emissionRate;
			ParticleSystem ps;
			switch (i)
			{
			case 0:
				ps = Rain;
				emissionRate = preset.Rain;
				break;
			case 1:
				ps = Snow;
				emissionRate = preset.Snow;
				break;
			default:
				ps = Lightning;
				emissionRate = preset.Lightning;
				break;
			}

			if (emissionRate > 0.0f)
			{
				if (!ps.gameObject.activeSelf)
					ps.gameObject.SetActive(true);
			
				ps.Simulate(ps.duration * 0.5f, true, true);
				ps.Play(true);

				if (ps == Rain && inGame)
				{
					// The rain AudioSource is found by its clip, so applying another rainy preset
					// reuses the playing loop instead of stacking a second one.
					AudioSource src = Array.Find(gameObject.GetComponents<AudioSource>(), 
                                                 s => s.clip == RainSoundClip);
					if (src == null)
					{
						src = gameObject.AddComponent<AudioSource>();
						src.clip = RainSoundClip;
						src.volume = RainSoundVolume;
						src.loop = true;
						src.Play();
					}
				}
			}
			else if (ps.gameObject.activeSelf)
			{
				ps.Clear(true);
				ps.Stop(true);
				ps.gameObject.SetActive(false);

				if (ps == Rain && inGame)
				{
					AudioSource src = Array.Find(gameObject.GetComponents<AudioSource>(), 
                                                 s => s.clip == RainSoundClip);
					if (src != null)
                    {
                        src.Stop();
                        Destroy(src);
                    }
				}
			}
		}
	}

	// activate preset based on preset Id
	public void ApplyPreset(int uniqueId)
	{
		// If no preset matches the id, a random one is used instead. The list must not be empty,
		// or indexing throws.
		crtPreset = TimeWeatherPresets.Find(p => p.UniqueId == uniqueId);

		// fallback to random
		if (crtPreset == null)
			crtPreset = TimeWeatherPresets[UnityEngine.Random.Range(0, TimeWeatherPresets.Count)];

		ApplyPreset(crtPreset, true);
	}

	#endregion

	void Update()
	{
		// used only in editor for fast checking the fog parameters
		if (Application.isEditor)
		{
			if (lastFogExp != FogExp || lastFogAlphaTopClose != FogAlphaTopClose || lastFogAlphaTopFar != FogAlphaTopFar || lastFogAlphaBottomClose != FogAlphaBottomClose || lastFogAlphaBottomFar != FogAlphaBottomFar)
				Reset(false, true);
		}

		// here comes all the code related to animating the skies
		if (crtPreset == null)
			return;

		// revert to initial light settings after lightning
		if (flashLightningTimer > 0.0f)
		{
			// The flash is timed with Useful.RealDT, while the thunder cool-off uses
			// Time.deltaTime.
			flashLightningTimer -= Useful.RealDT;
			if (flashLightningTimer <= 0.0f)
			{
				MainLight.transform.forward = crtPreset.MainLightDir;
				MainLight.color             = crtPreset.MainLightColor;
				MainLight.intensity         = crtPreset.MainLightIntensity;
				MainLight.shadowStrength    = crtPreset.MainLightShadow;
			}
			else
			{
				// While the flash lasts, intensity flickers at random every frame. When it ends,
				// the saved preset restores all four light settings.
				MainLight.intensity         = UnityEngine.Random.Range(1.2f, 2.0f);
			}
		}

		if (crtPreset.Lightning > 0.0f)
		{
			if (coolOffTimerThunder <= 0.0f)
			{
				// get the closest lightning bolt; if it's at less than some distance, then play the thunder effect
				int particleCount = Lightning.particleCount;
				// The particle buffer starts at 16 and only grows. It is never reallocated
				// smaller.
				if (particlesLightning.Length < particleCount)
					particlesLightning = new ParticleSystem.Particle[particleCount];

				float         minSqrDist = Single.MaxValue;
				Vector3       minPos     = Vector3.zero;
				particleCount            = Lightning.GetParticles(particlesLightning);
				for (int i = 0; i < particleCount; i++)
				{
					ParticleSystem.Particle p = particlesLightning[i];
					float age = p.startLifetime - p.lifetime;
					// Only bolts born this frame count, so each strike can trigger at most one
					// thunder.
					if (age <= Time.deltaTime)
					{
						float sqrDist = (p.position - transform.position).sqrMagnitude;
						if (minSqrDist > sqrDist)
						{
							minSqrDist = sqrDist;
							minPos     = p.position;
						}
					}
				}

				if (minSqrDist < Single.MaxValue)
				{
					PlayThunderEffect(minPos, Mathf.Sqrt(minSqrDist));
					// After a thunder, further strikes are ignored for 0.2 seconds.
					coolOffTimerThunder = 0.2f;
				}
			}
			else
				coolOffTimerThunder -= Time.deltaTime;
		}
	}

	void PlayThunderEffect(Vector3 pos, float distance)
	{
		Vector3 dir = pos - transform.position;

		// determine the side of the camera it occurred
		float  sideDot = Vector3.Dot(Camera.main.transform.right, dir.normalized);
		int    side;
		// A strike more than about 53 degrees off the view's centre counts as left or right.
		if (sideDot > 0.8f)
			side = 1;
		else if (sideDot < -0.8f)
			side = -1;
		else
			side = 0;

		// determine the distance of the thunder effect
		int dist;
		if (distance < 1000)
			dist = 0;
		else if (distance < 3000)
			dist = 1;
		else
			dist = 2;

		// find an unused sound effect
		int numPlaysMin = int.MaxValue;
		ThunderSound bestTs = null;
		foreach (ThunderSound ts in ThunderSounds)
		{
			// The first sound is always a candidate. After that, sounds marked farther than the
			// strike are skipped, a fitting sound replaces an unfitting first one, and ties on play
			// count go to the later entry. The result prefers the least played fitting sound.
			if (bestTs != null && dist < ts.Dist)
				continue;
			if (numPlaysMin < ts.NumPlays && bestTs.Dist <= dist)
				continue;
			bestTs = ts;
			numPlaysMin = ts.NumPlays;
		}

		if (bestTs != null)
		{
			++(bestTs.NumPlays);

			GameObject go = new GameObject("Thunder");
			go.transform.parent = transform;
			Thunder thunder = go.AddComponent<Thunder>();
			thunder.SetSound(bestTs, dist, side);
		}
		
		// set the lightning settings
		MainLight.transform.forward = -dir.normalized;
		MainLight.color             = Color.white;
		MainLight.intensity         = 2.0f;
		MainLight.shadowStrength    = 1.0f;
		flashLightningTimer         = 0.4f;
	}

	// generate a fake dome like with a bunch of verts
	void ConstructSkyDome(int domeSegments)
	{
		int numLayers = 2;
		// One center vertex, one top ring of domeSegments vertices, and a bottom ring of
		// domeSegments + 4 because each of the four sides repeats its corner vertex. With 6
		// segments per side (24 in all), that is 1 + 24 + 28 = 53 vertices.
		int numVerts = 1 + domeSegments + (numLayers-1) * (domeSegments + 4);
		Vector3[] verts = new Vector3[numVerts];
		Vector2[] uvs = new Vector2[numVerts];
		Color[] colors = new Color[numVerts];
		// 3 indices per top fan triangle plus 6 per side quad, so 24 segments need 24 * 9 = 216
		// indices.
		int[] tris = new int[domeSegments * (3 + 6 * (numLayers-1))];

		// center vertex
		verts[0] = new Vector3(0.0f, DomeHeight, 0.0f);
		uvs[0] = new Vector2(0.5f, 0.5f);
		colors[0] = DomeTopCenterColor;

		int v = 1;

		// top vertices if they aren't rounded, or top ring if it is
		float    uv2 = 0.5f / DomeSegmentsPerSide;
		float    uv3 = 0.25f;
		// One step of the ring: 360 / 24 = 15 degrees.
		Quaternion rot = Quaternion.Euler(0, 360.0f / domeSegments, 0);
		
		Vector3    center = new Vector3(0, DomeHeight, 0);
		Vector3    vec = new Vector3(1, 0, 1); vec.Normalize();
		Vector3    normal = vec;
		vec *= DomeTopRadius;
		float      r = DomeTopRadius;
		float      height = DomeHeight;
		float      delta = r * 2.0f / DomeSegmentsPerSide;

		for (int i = 0; i < DomeSegmentsPerSide; i++)
		{
			// top row
			int v0 = v + i;
			// A rounded cap places top vertices on a circle. Otherwise they march in straight
			// lines along the square's edges, delta apart.
			verts[v0] = (DomeRoundedCap ? center + vec : new Vector3(r, height, r - delta * i));
			uvs[v0] = new Vector2(0.75f, 0.75f - uv2 * i);
			colors[v0] = DomeCylTopColor;

			// right
			v0 += DomeSegmentsPerSide;
			verts[v0] = (DomeRoundedCap ? center + new Vector3(vec.z, vec.y, -vec.x) : new Vector3(r - delta * i, height, -r));
			uvs[v0] = new Vector2(0.75f - uv2 * i, 0.25f);
			colors[v0] = DomeCylTopColor;

			// bottom
			v0 += DomeSegmentsPerSide;
			verts[v0] = (DomeRoundedCap ? center - vec : new Vector3(-r, height, -r + delta * i));
			uvs[v0] = new Vector2(0.25f, 0.25f + uv2 * i);
			colors[v0] = DomeCylTopColor;

			// left
			v0 += DomeSegmentsPerSide;
			verts[v0] = (DomeRoundedCap ? center + new Vector3(-vec.z, vec.y, vec.x) : new Vector3(-r + delta * i, height, r));
			uvs[v0] = new Vector2(0.25f + uv2 * i, 0.75f);
			colors[v0] = DomeCylTopColor;

			// rotate for next group
			vec = rot * vec;
		}
		// The bottom ring has DomeSegmentsPerSide + 1 vertices per side. The extra one is the next
		// side's corner, placed explicitly so the UVs of each side stay separate.
		v += domeSegments;

		// bottom ring
		center = new Vector3(0, 0, 0);
		vec = normal * DomeBottomRadius;
		for (int i = 0; i <= DomeSegmentsPerSide; i++)
		{
			if (i == DomeSegmentsPerSide)
			{
				vec = new Vector3(normal.z, normal.y, -normal.x);
				vec *= DomeBottomRadius;
			}

			// right
			int v0 = v + i;
			verts[v0] = center + vec;
			uvs[v0] = new Vector2(0.75f + uv3, 0.75f - uv2 * i);
			colors[v0] = DomeCylBottomColor;

			// top
			v0 += DomeSegmentsPerSide + 1;
			verts[v0] = center + new Vector3(vec.z, vec.y, -vec.x);
			uvs[v0] = new Vector2(0.75f - uv2 * i, 0.25f - uv3);
			colors[v0] = DomeCylBottomColor;

			// left
			v0 += DomeSegmentsPerSide + 1;
			verts[v0] = center - vec;
			uvs[v0] = new Vector2(0.25f - uv3, 0.25f + uv2 * i);
			colors[v0] = DomeCylBottomColor;

			// bottom
			v0 += DomeSegmentsPerSide + 1;
			verts[v0] = center + new Vector3(-vec.z, vec.y, vec.x);
			uvs[v0] = new Vector2(0.25f + uv2 * i, 0.75f + uv3);
			colors[v0] = DomeCylBottomColor;

			// rotate for next group
			vec = rot * vec;
		}
		v += domeSegments + 4;

		// tris for the top
		int t = 0;
		// This is a fan around the center vertex. j starts at the last ring vertex, so the first
		// triangle closes the loop.
		for (int i = 1, j = domeSegments; i <= domeSegments; i++)
		{
			tris[t] = 0;
			tris[t + 1] = i;
			tris[t + 2] = j;
			t += 3;
			j = i;
		}
		
		// tris for all the sides
		for (int i = 0; i < 4; i++)
		{
			int by = 1 + i * DomeSegmentsPerSide;
			int tp = 1 + domeSegments + i * (DomeSegmentsPerSide + 1);
			for (int j = 0; j < DomeSegmentsPerSide; j++)
			{
				tris[t] = j + by;
				tris[t + 1] = j + by + 1;
				tris[t + 2] = j + tp + 1;
				tris[t + 3] = j + tp;
				tris[t + 4] = j + by;
				tris[t + 5] = j + tp + 1;
				t += 6;
			}
		}
		// This overwrites one index of the last side quad, which wraps the final segment back to
		// the first top vertex (index 1) instead of running past the top ring.
		tris[t-5] = 1;
	
		// create mesh
		Mesh m = SkyDome.mesh;
		m.Clear();
		m.vertices = verts;
		m.uv = uvs;
		m.colors = colors;
		m.triangles = tris;

		float radius = Mathf.Max(DomeBottomRadius, DomeTopRadius) * 2.0f;
		// The bounds are set by hand to cover the whole dome, so it is not culled because of its
		// size relative to the camera.
		m.bounds = new Bounds(Vector3.zero, new Vector3(radius, DomeHeight * 2.0f, radius));

		// The dome draws after the regular geometry queue. Using .material gives this renderer its
		// own material instance.
		int maxQueue = 2000 + 370;
		SkyDome.renderer.material.renderQueue = maxQueue + 10;
	}

	// the fog ring, around the lower part of the dome
	void ConstructSkyDomeFog(int domeSegments, Mesh fogMesh, float fogWidth, float fogAlphaTop, float fogAlphaBottom)
	{
		int numLayers = 2;
		int numVerts = numLayers * (domeSegments + 4);
		Vector3[] verts = new Vector3[numVerts];
		Vector2[] uvs = new Vector2[numVerts];
		Color[] colors = new Color[numVerts];
		int[] tris = new int[domeSegments * (6 * (numLayers-1))];

		// constants that define the fog stuff
		float height = Mathf.InverseLerp(DomeHeight, 0, DomeFogHeight);
		float topRadius = Mathf.Lerp(DomeTopRadius, DomeBottomRadius, height);
		// The fog's lower edge pulls inward by fogWidth from the dome base, so wider fog sits
		// closer to the viewer.
		float bottomRadius = DomeBottomRadius - fogWidth;
		float uv3 = height * 0.25f;
		float uv3Target = 0.25f;
		Color topColor = Color.Lerp(DomeCylTopColor, DomeCylBottomColor, height);
		Color bottomColor = DomeCylBottomColor;
		topColor.a = fogAlphaTop;
		bottomColor.a = fogAlphaBottom;

		Vector3 vec = new Vector3(1, 0, 1);
		vec.Normalize();
		float uv2 = 0.5f / DomeSegmentsPerSide;
		Quaternion rot = Quaternion.Euler(0, 360.0f / domeSegments, 0);

		// loop thru all layers
		int v = 0, t = 0;
		for (int l = 0; l < numLayers; l++)
		{
			// constants that define the current layer of the fog stuff
			height = (float)l / (numLayers - 1);
			Vector3 centerLayer = new Vector3(0, Mathf.Lerp(DomeFogHeight, 0, height), 0);
			float rLayer = Mathf.Lerp(topRadius, bottomRadius, height);
			Vector3 vecLayer = vec * rLayer;
			float uv3Layer = Mathf.Lerp(uv3, uv3Target, height);
			Color colorLayer = Color.Lerp(topColor, bottomColor, height);

			// first bottom ring
			for (int i = 0; i <= DomeSegmentsPerSide; i++)
			{
				if (i == DomeSegmentsPerSide)
				{
					vecLayer = new Vector3(vec.z, vec.y, -vec.x);
					vecLayer *= rLayer;
				}
				
				// right
				int vl = v + i;
				verts[vl] = centerLayer + vecLayer;
				uvs[vl] = new Vector2(0.75f + uv3Layer, 0.75f - uv2 * i);
				colors[vl] = colorLayer;
				
				// top
				vl += DomeSegmentsPerSide + 1;
				verts[vl] = centerLayer + new Vector3(vecLayer.z, vecLayer.y, -vecLayer.x);
				uvs[vl] = new Vector2(0.75f - uv2 * i, 0.25f - uv3Layer);
				colors[vl] = colorLayer;
				
				// left
				vl += DomeSegmentsPerSide + 1;
				verts[vl] = centerLayer - vecLayer;
				uvs[vl] = new Vector2(0.25f - uv3Layer, 0.25f + uv2 * i);
				colors[vl] = colorLayer;
				
				// bottom
				vl += DomeSegmentsPerSide + 1;
				verts[vl] = centerLayer + new Vector3(-vecLayer.z, vecLayer.y, vecLayer.x);
				uvs[vl] = new Vector2(0.25f + uv2 * i, 0.75f + uv3Layer);
				colors[vl] = colorLayer;
				
				// rotate for next group
				vecLayer = rot * vecLayer;
			}
			v += (DomeSegmentsPerSide + 1) * 4;

			
			// create the tris
			if (l > 0)
			{
				for (int k = 0; k < numLayers - 1; k++)
				{
					for (int l1 = 0; l1 < 4; l1++)
					{
						int vlow = (DomeSegmentsPerSide + 1) * (l1 + (k + 0) * 4);
						int vhigh = (DomeSegmentsPerSide + 1) * (l1 + (k + 1) * 4);
						for (int i = 0; i < DomeSegmentsPerSide; i++)
						{
							tris[t    ] = i     + vlow;
							tris[t + 1] = i + 1 + vlow;
							tris[t + 2] = i + 1 + vhigh;
							tris[t + 3] = i     + vhigh;
							tris[t + 4] = i     + vlow;
							tris[t + 5] = i + 1 + vhigh;
							t += 6;
						}
					}
				}
			}
		}

		// create mesh
		fogMesh.Clear();
		fogMesh.vertices = verts;
		fogMesh.uv = uvs;
		fogMesh.colors = colors;
		fogMesh.triangles = tris;

		float radius = Mathf.Max(bottomRadius, topRadius) * 2.0f;
		float extra = 1.0f;
		// The bounds are lowered by one unit and enlarged, so the ring at y = 0 sits inside them.
		fogMesh.bounds = new Bounds(new Vector3(0, -extra, 0), new Vector3(radius, (DomeFogHeight + extra) * 2.0f, radius));
	}
}
