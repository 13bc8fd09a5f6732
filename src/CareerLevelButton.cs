/*
 * Shows one career-mode level node on a map menu, working out from saved star counts whether the
 * level is locked, unlocked or finished. On each enable it loads the task by its serialized ID,
 * decides the state, then updates the view; that order matters because UpdateView reads the state
 * and star count. It also saves the state it last displayed per task, so the path-growing tween
 * plays only on the first display after a state change. Clicks reach the career window only for
 * levels that are not locked.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CareerLevelButton : MonoBehaviour
{
	/// <summary>
	/// The integer values are used to index _stateContainers and are saved to PlayerPrefs, so
	/// reordering these members changes which container shows and how saved states are read back.
	/// </summary>
	private enum State { Locked, Unlocked, Finished };

	private const string _prevStateKey = "prevLvlState_";
	private State _levelState;
	private int _stars;

	[SerializeField] private Sniper.Menu.CareerWindow _careerWindow;
	[SerializeField] private Text _finishedLevelNubmerText;
	[SerializeField] private Text _unlockedLevelNumberText;
	[SerializeField] private int _taskID;
	[SerializeField] private Image _pathToThisTask;
	[SerializeField] private Image _starImage;
	[SerializeField] private GameObject[] _stateContainers;
	[SerializeField] private Sprite[] _starsSprites;
	[SerializeField] private GameObject _aura;
	[SerializeField] private GameObject[] _hardObjs;

	private Sniper.Entity.Career.CareerTask _task;

	private void OnEnable()
	{
		_task = LevelManager.Instance.GetSingleplayerlevel(_taskID);
		DetectState();
		UpdateView();
		// Without this check, each re-enable would stack another looping ping-pong scale tween on
		// the aura.
		if (!LeanTween.isTweening(_aura))
			LeanTween.scale(_aura, Vector3.one * 1.1f, 1).setLoopPingPong();
	}

	private void DetectState()
	{
		// A nonzero star count means finished. Example: task 5 with 0 stars is Unlocked if task 4
		// has 2 stars and Locked if task 4 has 0; task 1 is never locked.
		int savedStars = PlayerPrefs.GetInt("career_lvl_" + _task.ID, 0);
		if (savedStars == 0)
		{
            //если это не перввый таск и при этом пользователь не проходил предыдущий - то этот таск недоступен
			if (_task.ID != 1 && PlayerPrefs.GetInt("career_lvl_" + (_task.ID - 1), 0) == 0)
				_levelState = State.Locked;
			else//в остальных случаях таск доступен к прохождению
				_levelState = State.Unlocked;
		}
		else
		{//иначе он просто пройден, соответственно указано сколько звезд.
			_levelState = State.Finished;
			_stars = savedStars;
		}

		if (_levelState == State.Unlocked)
		{
            // Chapters span 15 task IDs: ID 16 gives chapter 2, and any ID above 45 gives chapter
            // 4. Each unlocked button recenters the view, so with several unlocked buttons the
            // last one to run wins.
            int chapter = 0;
            if (_task.ID <= 15)
                chapter = 1;
            else if (_task.ID <= 30)
                chapter = 2;
            else if (_task.ID <= 45)
                chapter = 3;
            else
                chapter = 4;
		
			_careerWindow.SetViewCenteredAtElement(chapter);
		}
	}

	private void UpdateView()
	{
		foreach (var hardObj in _hardObjs)
		{
			hardObj.SetActive(_task.IsHard);
		}

		// The default 0 equals Locked, so a level that has never been displayed counts as
		// previously locked and animates the first time it shows as unlocked or finished.
		var prevState = (State)PlayerPrefs.GetInt(_prevStateKey + _task.ID, 0);

		switch (_levelState)
		{
			case State.Locked:
				break;
			case State.Unlocked:
				//если при следующем проигрывании меню задание будет уже разлоченным - покажет красивую анимашку, только один раз. После этого состовляющая path будет такой, как надо
				_unlockedLevelNumberText.text = _task.ID + "";
				if (prevState != _levelState)
				{
					StartCoroutine(UnlockAnimation());
				}
				else
					_pathToThisTask.transform.localScale = new Vector3(1f, 2.5f, 1f);
				break;
			case State.Finished:
				_finishedLevelNubmerText.text = _task.ID + "";
				// Stars index the sprites directly and must be at least 1: 3 stars uses
				// _starsSprites[2].
				_starImage.sprite = _starsSprites[_stars - 1];
				if (prevState != _levelState)
				{
					StartCoroutine(FinishAnimation());
				}
				else
					_pathToThisTask.transform.localScale = new Vector3(1f, 2.5f, 1f);
				break;
		}

		for (int i = 0; i < _stateContainers.Length; i++)
		{
			_stateContainers[i].SetActive(i == (int)_levelState);
		}
		
		// Saving the shown state makes the next enable find prevState equal and set the path scale
		// immediately, with no tween.
		PlayerPrefs.SetInt(_prevStateKey + _task.ID, (int)_levelState);
	}
	
	private IEnumerator UnlockAnimation()
	{
		// The coroutine ends at once; LeanTween drives the one-second Y scale to 2.5 on its own.
		LeanTween.scaleY(_pathToThisTask.gameObject, 2.5f, 1);
		yield break;
	}

	private IEnumerator FinishAnimation()
	{
		LeanTween.scaleY(_pathToThisTask.gameObject, 2.5f, 1);
		yield break;
	}

	public void ChooseThisLevel()
	{
		if (_levelState != State.Locked)
			_careerWindow.OnCareerTaskChosen(_task);
	}
}
