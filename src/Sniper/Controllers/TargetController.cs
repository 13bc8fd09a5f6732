/*
 * Places, skins, optionally moves and scores the single tagged target for each round. Init locates
 * the target, subscribes to match events and, in Practice mode, precomputes five round distances
 * for the level's aim type. On InitTarget it resolves the distance, pose, target ID and whether
 * the round moves along a named spline. It then loads the target asset, texture, color map and XML
 * points table, dispatching TargetInited only when the target changes. Movement runs as a
 * coroutine started on PlayerInitiating and stopped by OnShot, an online Shoot sync or the next
 * InitTarget. The static members share this state with other controllers and scoring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Sniper.Misc;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;

namespace Sniper.Controllers 
{
	public class TargetController : Sniper.Entity.Initializable
	{
		public static GameObject 								TargetGO {get;private set;}	//глобальная ссылка на мишень
		public static float 									DistanceToTarget {get;private set;}	//текущее расстояние до мишени
		public static bool 										IsMovingTarget {get;private set;}
		public static Sniper.Entity.Target						CurrentTarget {get;private set;}

		private static Texture2D								_colorMap;
		/// <summary>
		/// Maps exact Color32 values from the color map to score values parsed from the target's
		/// XML config.
		/// </summary>
		private static Dictionary<Color32, float>				_points;	//цветовое соответсвие очков

		private int 											_targetIndex;	//индекс мишени из предустановленных на текущий матч

		[SerializeField]	private GameObject					_wood;
		[SerializeField]	private Transform					_curvesContainer;
		private BGCurve[]										_allCurves;
		[SerializeField]	private float						_targetMoveSpeed;

		private BGCurve											_moveCurve;
		private BGCcMath										_moveCurveMath;
		/// <summary>
		/// Enabled only online; the master client hands its ownership to whichever player is taking
		/// the turn.
		/// </summary>
		private PhotonView										_viewForOwnershipTransfer;
		private int 											_moveCurveID;

		/// <summary>
		/// Written every movement frame so that in Career mode a restarted MoveTarget resumes from
		/// the same spot and direction.
		/// </summary>
		private float											_prevRatio;
		private bool											_prevDirectionForward;

		/// <summary>
		/// Set only in Practice mode and indexed by MatchController.CurrentRound in InitTarget.
		/// </summary>
		private float[]											_overrideDistances;

		public override IEnumerator Init(object data = null)
		{
			TargetGO					 		 = GameObject.FindGameObjectWithTag("Target");
			_viewForOwnershipTransfer			 = TargetGO.GetComponent<PhotonView>();
			_viewForOwnershipTransfer.enabled	 = MainSceneManager.Online;
			
			Observer.Subscribe(GameEvent.PlayerInitiating, OnPlayerChanged);
			Observer.Subscribe(GameEvent.InitTarget, InitTarget);
			Observer.Subscribe(GameEvent.MatchFinished, OnMatchFinished);
			Observer.Subscribe(GameEvent.Shoot, SyncTargetPos);
			Observer.Subscribe(GameEvent.OnShot, OnShot);
			_allCurves 							 = _curvesContainer.GetComponentsInChildren<BGCurve>(true);
			IsMovingTarget 						 = false;
			_wood.SetActive(true);
			TargetGO.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.85f);
			CurrentTarget 						 = null;

			if(Entity.MatchInformation.Instance.GameMode.GetModeType() == Sniper.GameModes.ModeType.Practice)
			{
				// Resulting distances: IronSight 30,45,60,75,90; Marksman 150,175,200,225,250;
				// Sniper 450,500,550,600,650. Any other aim type leaves all five at 0.
				float[] distances = new float[5];
				switch(Entity.MatchInformation.Instance.MultiplayerLevel.UsedAimType)
				{
					case Entity.AimType.IronSight:
						for(int i = 0; i < distances.Length; i++)
						{
							distances[i] = i*15 + 30;
						}
						break;
					case Entity.AimType.Marksman:
						for(int i = 0; i < distances.Length; i++)
						{
							distances[i] = i*25 + 150;
						}
						break;
					case Entity.AimType.Sniper:
						for(int i = 0; i < distances.Length; i++)
						{
							distances[i] = i*50 + 450;
						}
						break;
				}
				_overrideDistances = distances;
			}

			yield return null;
		}

		void OnDestroy()
		{
			Observer.Unsubscribe(InitTarget);
			Observer.Unsubscribe(OnMatchFinished);
			Observer.Unsubscribe(OnShot);
			Observer.Unsubscribe(OnPlayerChanged);
			Observer.Unsubscribe(SyncTargetPos);
		}

		private void SyncTargetPos(object args)
		{
			if(MainSceneManager.Online)
			{
				// Stops local movement so the target holds the position the shooter's client sent
				// with the Shoot event.
				StopAllCoroutines();
				//resyncing current target position
				object[] eventArgs = (object[])args;
				float[] targetPosition = (float[])eventArgs[1];
				TargetGO.transform.position = new Vector3(targetPosition[0], targetPosition[1], targetPosition[2]);
			}
		}

		private void OnShot(object args)
		{
			// Freezes the target once a shot is resolved, and clearing IsMovingTarget keeps the
			// next player change from restarting the movement.
			IsMovingTarget = false;
			StopAllCoroutines();
		}

		private void OnMatchFinished(object args)
		{
			// Only multiplayer matches hide the target and curve at the end. Single-player matches
			// leave them visible.
			if(!Entity.MatchInformation.Instance.GameMode.IsSinglePlayer)
			{
				if(_moveCurve != null)	//если игра заканчивается когда была активна двигающаяся мишень, то просто выключаем кривую кривую
					_moveCurve.gameObject.SetActive(false);
				TargetGO.SetActive(false);
			}
		}

		private void OnPlayerChanged(object args)
		{
			// args is the ID of the player whose turn starts.
			int newPlayerID = (int)args;
			if(_moveCurve != null)	//если кто-то стреляет то отключаем траекторию движения
				_moveCurve.gameObject.SetActive(false);

			if(MainSceneManager.Online)
			{
				// Only the master transfers ownership, and only the client whose turn it is drives
				// movement. Offline, the target always moves if the round is a moving one.
				if(PhotonNetwork.room.MasterClientId == PhotonNetwork.player.ID)
				{
					_viewForOwnershipTransfer.TransferOwnership(newPlayerID);
				}
				if(IsMovingTarget && newPlayerID == PhotonNetwork.player.ID)	//двигаем мишень только на клиенте, который должен ходить а если матч однопользовательский - двигаем всегда
				{
					StartCoroutine(MoveTarget());
				}
			}
			else
			{
				if(IsMovingTarget)
				{
					StartCoroutine(MoveTarget());
				}
			}
		}

		private void InitTarget(object args)
		{
			//полная очистка или переход к следующему
			if(!Entity.MatchInformation.Instance.AdditionalRound)
			{
				if(Entity.MatchInformation.Instance.GameMode.GetModeType() != Sniper.GameModes.ModeType.Practice)
				{
					DistanceToTarget 					= Entity.MatchInformation.Instance.GameMode.GetDistanceForRound(MatchController.CurrentRound);	//дистанция до мишени текущего раунда
				}
				else
				{
					DistanceToTarget = _overrideDistances[MatchController.CurrentRound];
				}
			} 
			Vector2 targetPosition = Entity.MatchInformation.Instance.GameMode.GetTargetPositionForRound(MatchController.CurrentRound);
			// Subtracting the camera's z distance makes the target sit DistanceToTarget from the
			// camera. For example, a camera at z=-10 with distance 100 puts the target at z=90.
			TargetGO.transform.position = new Vector3(targetPosition.x, targetPosition.y, DistanceToTarget - Mathf.Abs(Camera.main.transform.position.z));
			
			TargetGO.transform.rotation = Quaternion.Euler(Entity.MatchInformation.Instance.GameMode.GetTargetRotationEulerForRound(MatchController.CurrentRound));
			
			TargetGO.transform.localScale = Entity.MatchInformation.Instance.GameMode.GetTargetScaleForRound(MatchController.CurrentRound);	//мишень текущего раунда
			// A zero scale from the mode is treated as unset and replaced with unit scale.
			if(TargetGO.transform.localScale == Vector3.zero)
			{
				TargetGO.transform.localScale = Vector3.one;
			}
			
			IsMovingTarget 							= false;
			StopAllCoroutines();

			int targetID 							= 0;
			if(!Entity.MatchInformation.Instance.GameMode.IsSingleplayerTask)
			{	
				// Thresholds are scanned in order, and the last one reached wins. For example,
				// moves {0,3} with targets {1,2} use target 1 for rounds 0–2 and target 2 from
				// round 3.
				for(int i = 0; i < Entity.MatchInformation.Instance.MultiplayerLevel.TargetChangeMoves.Length; i++)
				{
					if(MatchController.CurrentRound >= Entity.MatchInformation.Instance.MultiplayerLevel.TargetChangeMoves[i])
					{
						targetID					= Entity.MatchInformation.Instance.MultiplayerLevel.Targets[i];
					}
				}
				// The first moving round equal to the current round takes the curve ID at the same
				// index.
				for(int i = 0; i < Entity.MatchInformation.Instance.MultiplayerLevel.MovingTargetRounds.Length; i++)
				{
					if(MatchController.CurrentRound == Entity.MatchInformation.Instance.MultiplayerLevel.MovingTargetRounds[i])
					{
						IsMovingTarget 				= true;
						_moveCurveID				= Entity.MatchInformation.Instance.MultiplayerLevel.CurveIDs[i];
						break;
					}
				}
				//clean after moving target (if it wasnt cleared after moving mode, clear it now)
				if(!IsMovingTarget)
				{
					_wood.SetActive(true);
					TargetGO.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.85f);
				}
			}
			else
			{
				if(Entity.MatchInformation.Instance.SingleplayerTask is Sniper.Entity.Career.ITargetContaining)
				{
					targetID				= ((Entity.Career.ITargetContaining)Entity.MatchInformation.Instance.SingleplayerTask).GetTargetID();
				}

				if(Entity.MatchInformation.Instance.SingleplayerTask is Sniper.Entity.Career.MovingTargetNoTimeTask)
				{
					IsMovingTarget 			= true;
					// Clamps to the last curve. With 3 curves, round 1 uses index 1 and round 5
					// uses index 2.
					int curveIndex 			= ((Entity.Career.MovingTargetNoTimeTask)Entity.MatchInformation.Instance.SingleplayerTask).CurveIDs.Length - 1;
					if(MatchController.CurrentRound < curveIndex)
					{
						curveIndex				= MatchController.CurrentRound;
					}
					_moveCurveID			= ((Entity.Career.MovingTargetNoTimeTask)Entity.MatchInformation.Instance.SingleplayerTask).CurveIDs[curveIndex];
					_targetMoveSpeed		= ((Entity.Career.MovingTargetNoTimeTask)Entity.MatchInformation.Instance.SingleplayerTask).TargetMoveSpeed;
				}
				else if(Entity.MatchInformation.Instance.SingleplayerTask is Sniper.Entity.Career.MovingTargetWithTimeTask)
				{
					TargetGO.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.85f);
					IsMovingTarget 			= true;
					_moveCurveID			= ((Entity.Career.MovingTargetWithTimeTask)Entity.MatchInformation.Instance.SingleplayerTask).CurveID;
					_targetMoveSpeed		= ((Entity.Career.MovingTargetWithTimeTask)Entity.MatchInformation.Instance.SingleplayerTask).TargetMoveSpeed;
				}
				else
				{
					_wood.SetActive(true);
				}
			}

			// Reusing the same ID returns before TargetInited, keeping the sprite, collider, color
			// map and points table from the previous round.
			if(CurrentTarget != null)	//если мишень уже загружена - сравниваем ее ID с новой
			{
				if(targetID == CurrentTarget.ID)
				{
					return;	//если мишень та же самая - повторная загрузка не нужна
				}
				else	//если мишень не та же самая - выгружаем ее
				{
					Resources.UnloadAsset(CurrentTarget);
				}
			}

			CurrentTarget = Resources.Load("Targets/" + targetID + "/target") as Entity.Target;

			Texture2D texture = Resources.Load("Textures/Targets/" + CurrentTarget.ID + "/texture") as Texture2D;
			SpriteRenderer spriteRenderer 	= TargetGO.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite			= Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

			// The collider is rebuilt so the new BoxCollider fits the new sprite's bounds, and
			// ShootController normalizes hit positions by that size.
			BoxCollider boxCollider 		= spriteRenderer.GetComponent<BoxCollider>();
			if(boxCollider != null)
			{
				Destroy(boxCollider);
			}
			spriteRenderer.gameObject.AddComponent<BoxCollider>();

			_colorMap						= Resources.Load("Textures/Targets/" + CurrentTarget.ColorMapPath) as Texture2D;

			TextAsset configTextAsset 		= Resources.Load(CurrentTarget.ConfigPath) as TextAsset;
			XmlDocument xmlDoc 				= new XmlDocument();
			xmlDoc.LoadXml(configTextAsset.text);
			// Expects a pointsTable root whose children carry the score in an id attribute and a
			// hex color in a value child. A duplicate color makes Dictionary.Add throw.
			XmlNodeList nodeList 			= xmlDoc.SelectSingleNode("pointsTable").ChildNodes;
			Dictionary<Color32, float> pointsByColor = new Dictionary<Color32, float>();
			foreach(XmlNode node in nodeList)
			{
				Color pointsColor 				= Utils.CommonUtils.HexToColor(node.SelectSingleNode("value").InnerText);
				float points 					= float.Parse(node.Attributes["id"].InnerText);
				pointsByColor.Add(Utils.CommonUtils.ConvertColorToColor32(pointsColor), points);
			}
			_points 								= pointsByColor;
			Resources.UnloadAsset(configTextAsset);
			Observer.DispatchGameEvent(GameEvent.TargetInited, true, null, ReceiverGroup.All);
		}
		
		/// <summary>
		/// part is the normalized hit point from OnShot. On a 512x512 map, (0.5,0.25) samples pixel
		/// (256,128).
		/// </summary>
		public static float GetScoreForPoint(Vector2 part)
		{
			int[] xyPos = new int[]{(int)(_colorMap.width * part.x), (int)(_colorMap.height * part.y)};
			Color32 pixel = Utils.CommonUtils.ConvertColorToColor32(_colorMap.GetPixel(xyPos[0], xyPos[1]));

			float resultPoints = 0;
			if(_points.ContainsKey(pixel))	//цвет попадает в цветовое соответствие
			{
				// In an additional round the score is 10 minus ten times the distance to bullsEye.
				// A distance of 0.15 gives 8.5. Otherwise the table value is truncated to an int.
				if(Entity.MatchInformation.Instance.AdditionalRound)	//если это дополнительный раунд, то считаем, что мишень везде "0" и очки считаем по формуле
				{
					resultPoints 				= 10 - (Vector2.Distance(part, CurrentTarget.bullsEye) * 10);
				}
				else
				{
					resultPoints 				= (int)_points[pixel];
				}
				return resultPoints;
			}
			//если цвет точки НЕ попадает в цветовое соответствие, то оборачиваем ее квадрат 5 на 5 пикселов и делаем перебор. Если попадет - отлично, нет - 0
			int[] startPoint 					= new int[]{xyPos[0] - 2 , xyPos[1] - 2};

			for(int i = 0; i < 5; i++)
			{
				for(int j = 0; j < 5; j++)
				{
					int[] newPos 				= new int[]{startPoint[0] + j, startPoint[1] + i};
					if((newPos[0] > 0) && (newPos[1] > 0) && ((newPos[0] != xyPos[0]) || (newPos[1] != xyPos[1])))
					{
						pixel					= Utils.CommonUtils.ConvertColorToColor32(_colorMap.GetPixel(newPos[0], newPos[1]));

						if(_points.ContainsKey(pixel))
						{
							if(Entity.MatchInformation.Instance.AdditionalRound)	//если это дополнительный раунд, то считаем, что мишень везде "0" и очки считаем по формуле
							{
								resultPoints 				= 10 - (Vector2.Distance(part, CurrentTarget.bullsEye) * 10);
							}
							else
							{
								resultPoints 				= (int)_points[pixel];
							}
							return resultPoints;
						}

					}
				}
			}
			return 0;
		}

		private IEnumerator MoveTarget()
		{
			// Looks up the curve whose GameObject name equals the ID, and returns without moving
			// if none exists.
			_moveCurve									= FindCurve(_moveCurveID);
			if(_moveCurve == null)	//there are some cases, when we got no curves from backend, just do in normal mode
				yield break;
			Vector2 pos 								= Entity.MatchInformation.Instance.GameMode.GetTargetPositionForRound(MatchController.CurrentRound);
			_moveCurveMath 								= _moveCurve.gameObject.GetComponent<BGCcMath>();

			_moveCurve.transform.position				= new Vector3(pos.x, pos.y, DistanceToTarget - Mathf.Abs(Camera.main.transform.position.z) + 1.5f);	//move forward a little to prevent "holes in target"
			_moveCurve.gameObject.SetActive(true);
			_wood.SetActive(false);
			TargetGO.GetComponent<SpriteRenderer>().color 		= Color.white;

			float ratio 								= 0;
			bool forward 								= true;
			if(Entity.MatchInformation.Instance.GameMode.GetModeType() == Sniper.GameModes.ModeType.Career)
			{
				ratio 									= _prevRatio;
				forward 								= _prevDirectionForward;
			}

			// ratio changes by speed × deltaTime each frame, so speed is the fraction of the curve
			// covered per second; 0.2 traverses it in 5 s. Closed curves wrap back to 0, while
			// open ones reverse at either end.
			while(true)
			{
				Vector3 newPos 							= _moveCurveMath.CalcByDistanceRatio(BGCurveBaseMath.Field.Position, ratio);
				// Only the curve's x and y are used; z is forced back onto the target plane.
				newPos.z 								= DistanceToTarget - Mathf.Abs(Camera.main.transform.position.z);
				TargetGO.transform.position 			= newPos;

				if(_moveCurve.Closed)
				{
					ratio 								+= _targetMoveSpeed * Time.deltaTime;
					if(ratio >= 1)
					{
						ratio 							= 0;
					}
				}
				else
				{
					if(forward)
					{
						ratio 							+= _targetMoveSpeed * Time.deltaTime;
						if(ratio >= 1)
						{
							forward						= false;
						}
					}
					else
					{
						ratio 							-= _targetMoveSpeed * Time.deltaTime;
						if(ratio <= 0)
						{
							forward						= true;
						}
					}
				}
				_prevRatio 								= ratio;
				_prevDirectionForward					= forward;
				yield return new WaitForEndOfFrame();
			}
		}

		private BGCurve FindCurve(int id)
		{
			// _allCurves includes inactive children, so disabled curves can still be found and
			// activated.
			for(int i = 0; i < _allCurves.Length; i++)
			{
				if(_allCurves[i].gameObject.name == id.ToString())
				{
					return _allCurves[i];
				}
			}
			return null;
		}
	}
}
