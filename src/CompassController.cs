/*
 * Keeps 3D compass markers under the CompassRotate object. There is one landmark per fixed
 * mission, four wind arrows and a mate arrow, and each frame LateUpdate turns them to point from
 * the tracked object. Landmarks are stored in the same index order as Missions.fixedMissions, so
 * GetMissionNum's index addresses both lists. Start also sizes the compass and mate-locator camera
 * viewports from the overlay texture. It hands several landmark methods to FinalJourneyMission's
 * static hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompassController : MonoBehaviour 
{
	public static CompassController main;

	public int compassTopPaddingPixels = 20;

	public Texture2D[] iconTextures;
	public Texture2D windForwardTexture;
	public Texture2D windBackwardTexture;
	public Texture2D windLeftTexture;
	public Texture2D windRightTexture;
	public GameObject landmarkPrefab;
	public GUITexture activeMissionIcon;
	public GUITexture iconBG;
	public GUITexture compassOverlay;
	public int rotationOffset = -45;

	public Camera compassCam;
	public Camera mateLocatorCam;

	public GameObject mateIconPrefab;
	GameObject mateIcon;
	Transform mateTransform;

	public GameObject compassLight;
	public GameObject mateLocLight;

	Missions missions;
	Transform trackByObject;
	List<GameObject> landmarks;
	List<Renderer> landmarkRenderers;
	
	GameObject windForwardIcon;
	GameObject windBackwardIcon;
	GameObject windLeftIcon;
	GameObject windRightIcon;

	public void Start()
	{
		// The first instance to run Start keeps the static reference, and later ones leave it as
		// it is.
		if(!main)
			main = this;
		
		iconBG.enabled = false;
		activeMissionIcon.enabled = false;

		
		missions = FindObjectOfType(typeof(Missions)) as Missions;
		landmarks = new List<GameObject>();
		landmarkRenderers = new List<Renderer>();
		// Exactly one clone is added per fixed mission, even one without a zone, so landmarks[i]
		// and landmarkRenderers[i] stay aligned with fixedMissions[i].
		for(int i = 0; i < missions.fixedMissions.Length; i++)
		{
			// init landmarks relocated to Start() with changes to Missions to work with false model activation
			GameObject clone;
			clone = Instantiate(landmarkPrefab) as GameObject;
			// Parents the marker under CompassRotate.main, which CompassRotate sets in Awake;
			// Unity runs Awake before Start for objects active at load.
			clone.transform.parent = CompassRotate.main.transform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localScale = Vector3.one;
			Renderer r = clone.GetComponentInChildren<Renderer>();
			landmarkRenderers.Add( r );
			MissionZone mz = missions.fixedMissions[i].GetComponentInChildren<MissionZone>();
			if(mz)
			{
				clone.name = mz.myMissionType.ToString();
				r.material.mainTexture = getIconTextureFromMissionType(mz.myMissionType);
			}
			else if(missions.fixedMissions[i].name == "Cattle Entry Sphere")
			{
				clone.name = "CattleRanch";
				if(!GlobalState.DoNetworking)
				{
					r.material.mainTexture = getIconTextureFromMissionType(FixedMissionType.CattleRanch);
				}
				else
				{
					r.material.mainTexture = getIconTextureFromMissionType(FixedMissionType.None);
				}
			}
			else
			{
				clone.name = "Unknown (probably deactivated before Start())";
				if(Application.isEditor)
				{
					Debug.LogWarning("Possibly unintentionally deactivated GO (can't get landmark from it)", missions.fixedMissions[i]);
				}
			}
			landmarks.Add( clone );
		}

		windForwardIcon = CreateWindIcon(windForwardTexture);
		windBackwardIcon = CreateWindIcon(windBackwardTexture);
		windLeftIcon = CreateWindIcon(windLeftTexture);
		windRightIcon = CreateWindIcon(windRightTexture);

		mateIcon = Instantiate(mateIconPrefab) as GameObject;
		mateIcon.transform.parent = CompassRotate.main.transform;
		mateIcon.transform.localPosition = Vector3.zero;
		mateIcon.transform.localScale = Vector3.one;

		compassLight.transform.localEulerAngles = new Vector3(compassLight.transform.localEulerAngles.x, compassLight.transform.localEulerAngles.y + rotationOffset, compassLight.transform.localEulerAngles.z);
		mateLocLight.transform.localEulerAngles = new Vector3(mateLocLight.transform.localEulerAngles.x, mateLocLight.transform.localEulerAngles.y + rotationOffset, mateLocLight.transform.localEulerAngles.z);

		// Lets FinalJourneyMission hide, show, look up and destroy landmarks and hide the mission
		// icon without its own reference to this component.
		FinalJourneyMission.HideLandmark = HideLandmark;
		FinalJourneyMission.ShowLandmark = ShowLandmark;
		FinalJourneyMission.HideActiveMissionIcon = HideActiveMissionIcon;
		FinalJourneyMission.LandmarkForMission = LandmarkForMission;
		FinalJourneyMission.DestroyLandmark = DestroyLandmark;


		GUIScaleManager.RescaleGUITexture(activeMissionIcon, true, false, true, false, true, true);
		GUIScaleManager.RescaleGUITexture(iconBG, true, false, true, false, true, true);
		GUIScaleManager.RescaleGUITexture(compassOverlay, true, false, true, false, true, true);

		float scale = GUIScaleManager.GetScale(true, true, 1f);
		Rect compassOverlayRect = compassOverlay.GetScreenRect();
		// The compass camera gets the overlay's screen rect with its top lowered by the scaled
		// padding. For example, an overlay spanning y 0 to 200 with padding 20 at scale 1 gives a
		// camera from 0 to 180.
		compassOverlayRect.yMax -= compassTopPaddingPixels * scale;
		
		Rect rectCompassCam = compassOverlayRect;

		compassCam.pixelRect = compassOverlayRect;
	
		compassOverlayRect = compassOverlay.GetScreenRect();
		// Removing the padding and the compass camera's height from the top sets yMax back to the
		// overlay's yMin. Lowering yMin by 16 scaled pixels then gives a strip just below the
		// overlay. In the earlier example the strip spans y -16 to 0.
		compassOverlayRect.yMax -= compassTopPaddingPixels * scale + rectCompassCam.height;
		compassOverlayRect.yMin -= 16 * scale;

		mateLocatorCam.pixelRect = compassOverlayRect;
	}

	GameObject CreateWindIcon(Texture2D windTexture)
	{
		GameObject clone;
		clone = Instantiate(landmarkPrefab) as GameObject;
		clone.transform.parent = CompassRotate.main.transform;
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localScale = Vector3.one;
		Renderer r = clone.GetComponentInChildren<Renderer>();
		r.material.mainTexture = windTexture;

		return clone;
	}

	public void ShowHideCompassCams(bool flag)
	{
		if (flag)
		{
			compassCam.enabled = true;
			// The mate camera is switched only once a mate is registered, so it stays off before
			// RegisterMate.
			if (mateTransform)
			{
				mateLocatorCam.enabled = true;
			}	
		}
		else
		{
			compassCam.enabled = false;
			if (mateTransform)
			{
				mateLocatorCam.enabled = false;
			}
		}	
	}
	
	public void LateUpdate()
	{
		// Nothing rotates until SetTrackByObject supplies the reference position.
		if(!trackByObject)
			return;

		for(int i = 0; i < missions.fixedMissions.Length; i++)
		{
			if(missions.fixedMissions[i] != null && i < landmarkRenderers.Count && landmarkRenderers[i] != null)
			{
				Vector3 dif = missions.fixedMissions[i].transform.position - trackByObject.position;
				// Fades the landmark with distance. For example, at 500 units alpha is 1 - 500 *
				// 0.0006 = 0.7, and at 1000 units or more it stays at 0.4.
				landmarkRenderers[i].material.color = new Color(1.0f,1.0f,1.0f, 1.0f - Mathf.Clamp(dif.magnitude, 0.0f, 1000.0f) * 0.0006f);
				dif.y = 0;
				// Drops height and mirrors x before building the rotation, the same mapping FlipX
				// gives the wind arrows.
				dif.x = -dif.x;
				// LookRotation needs a non-zero direction, so a landmark directly above or below
				// the tracked object keeps its last rotation.
				if(dif != Vector3.zero)
				{
					landmarks[i].transform.localRotation = Quaternion.LookRotation( dif ) * Quaternion.Euler(0, rotationOffset, 0);
				}
			}
			else if(i < landmarkRenderers.Count && landmarkRenderers[i] != null)
			{
				// When the mission object is gone, the object carrying the landmark's renderer is
				// destroyed. Unity then treats the destroyed renderer as null, so this branch does
				// not fire again for that index.
				DestroyLandmark(landmarkRenderers[i].gameObject);
			}
		}
		
		Vector3 windDir = WindManager.GetWindDirection();
		windForwardIcon.transform.localRotation = Quaternion.LookRotation( FlipX( windDir ) ) * Quaternion.Euler(0, rotationOffset, 0);
		windBackwardIcon.transform.localRotation = Quaternion.LookRotation( FlipX( -windDir ) ) * Quaternion.Euler(0, rotationOffset, 0);
		// The side arrows come from cross products with down and up. For wind along +z, the cross
		// product with down gives +x and the cross product with up gives -x, before FlipX mirrors
		// them.
		windLeftIcon.transform.localRotation = Quaternion.LookRotation( FlipX( Vector3.Cross(windDir, Vector3.down ) ) ) * Quaternion.Euler(0, rotationOffset, 0);
		windRightIcon.transform.localRotation = Quaternion.LookRotation( FlipX( Vector3.Cross(windDir, Vector3.up ) ) ) * Quaternion.Euler(0, rotationOffset, 0);

		if(mateTransform)
		{
			Vector3 dif = mateTransform.position - trackByObject.position;
			dif.y = 0;
			dif.x = -dif.x;
			if(dif != Vector3.zero)
			{
				mateIcon.transform.localRotation = Quaternion.LookRotation( dif ) * Quaternion.Euler(0, rotationOffset, 0);
			}
		}
	}

	Vector3 FlipX(Vector3 vector)
	{
		return new Vector3(-vector.x, vector.y, vector.z);
	}

	public void RegisterMate(Transform theTransform)
	{
		mateTransform = theTransform;
		mateLocatorCam.enabled = true;
	}
	
	public bool HasMate()
	{
		if(mateTransform)
			return true;
		return false;
	}

	public void BringCompassCamsForward()
	{
		// set at depth of camera plus a few steps higher
		int cameraDepth = (int)Camera.main.GetComponent<Camera>().depth + 10;
		
		// Puts both compass cameras 10 depth steps above the main camera, with the mate camera one
		// step below the compass. For example, main depth 0 gives 10 and 9.
		compassCam.depth = cameraDepth;
		mateLocatorCam.depth = cameraDepth - 1;
		
		if(mateTransform)
		{
			mateLocatorCam.enabled = true;
		}
		else
		{
			mateLocatorCam.enabled = false;
		}
	}
	
	public void SendCompassCamsBack()
	{
		compassCam.depth = -5;
		mateLocatorCam.depth = -5;
	}

	public Texture2D getIconTextureFromMissionType(FixedMissionType missionType)
	{
		// iconTextures needs at least six entries, since index 5 is read for the cattle ranch and
		// index 0 is the fallback for None and unlisted types.
		Texture2D tex = iconTextures[0];
		switch(missionType)
		{
		case FixedMissionType.CattleRanch:
			tex = iconTextures[5];
			break;
		case FixedMissionType.ElkHunt:
		 	tex = iconTextures[1];
			break;
		case FixedMissionType.TerritoryChallenge:
			tex = iconTextures[2];
			break;
		case FixedMissionType.DenDefense:
		 	tex = iconTextures[3];
			break;
		case FixedMissionType.Rendezvous:
		case FixedMissionType.ToSloughCreek:
		 	tex = iconTextures[4];
			break;
		default:
		 	tex = iconTextures[0];
			break;
		}
	
		return tex;
	}

	public void SetActiveMissionIcon(GameObject mission)
	{
		FixedMissionType missionType = FixedMissionType.None;
		MissionZone mz = mission.GetComponentInChildren<MissionZone>();
		TriggerCattleRanch cr = null;
		if(mz)
		{
			missionType = mz.myMissionType;
		}
		else
		{
			cr = mission.GetComponent<TriggerCattleRanch>();
			if(cr)
			{
				missionType = FixedMissionType.CattleRanch;
			}
		}

		if(missionType != FixedMissionType.None)
		{ 
			iconBG.enabled = true;
			activeMissionIcon.enabled = true;
			activeMissionIcon.texture = getIconTextureFromMissionType(missionType);

			// The active mission's landmark is hidden while its icon is shown, and
			// HideActiveMissionIcon shows the landmark again.
			HideLandmark(landmarks[GetMissionNum(mission)]); 
		}		
	}

	public GameObject LandmarkForMission(GameObject mission)
	{
		return landmarks[GetMissionNum(mission)];
	}

	public void HideActiveMissionIcon(GameObject mission)
	{
		if(activeMissionIcon.enabled)
		{
			activeMissionIcon.enabled = false;
			iconBG.enabled = false;

			ShowLandmark(landmarks[GetMissionNum(mission)]); 
		}	
	}

	/// <summary>
	/// Matches by object name against non-null fixed missions and returns the first match. It
	/// returns -1 when no name matches.
	/// </summary>
	public int GetMissionNum(GameObject mission)
	{
		for(int i = 0; i < missions.fixedMissions.Length; i++)
		{
			if(missions.fixedMissions[i] != null && mission.name == missions.fixedMissions[i].name)
			{
				return i;
			}
		}
		return -1;
	}

	public void SetTrackByObject(GameObject go)
	{
		trackByObject = go.transform;
	}

	public void DestroyLandmark(GameObject marker)
	{
		Destroy(marker.gameObject);
	}
	
	public void HideLandmark(GameObject marker)
	{
		marker.GetComponentInChildren<Renderer>().enabled = false;
	}
	
	public void ShowLandmark(GameObject marker)
	{
		marker.GetComponentInChildren<Renderer>().enabled = true;
	}
}
