/*
 * Drives one score cell in a UI row, switching among empty, score, move and additional-move child
 * objects and tinting the score background by which player owns the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreItem : MonoBehaviour
{
	[SerializeField]
	private Text _scoreText;
	[SerializeField]
	private GameObject _scoreContainer;
	[SerializeField]
	private GameObject _moveContainer;
	[SerializeField]
	private GameObject _additionalMoveContainer;
	[SerializeField]
	private GameObject _emptyContainer;

	[SerializeField]
	private Color[] _playerColors;

	private float _score;
	private bool _isAdditional;

	public void Init()
	{
		_emptyContainer.SetActive(true);
	}

	public void SetScore(float score, bool localPlayer)
	{
		_score = score;

		_emptyContainer.SetActive(false);
		_scoreContainer.SetActive(true);
		_moveContainer.SetActive(false);
		_additionalMoveContainer.SetActive(false);

		// _playerColors needs at least two entries: index 0 for the local player and index 1 for
		// the other.
		_scoreContainer.GetComponent<Image>().color = localPlayer ? _playerColors[0] : _playerColors[1];

		// Cells flagged by SetAdditionalMove show two decimals, so 7.5 reads "7.50"; other cells
		// use the default float format.
		if (!_isAdditional)
		{
			_scoreText.text = score.ToString();
		}
		else
		{
			_scoreText.text = score.ToString("0.00");
		}
	}

	public float GetScore() { return _score; }

	public void SetMove()
	{
		_emptyContainer.SetActive(false);
		if (!_isAdditional)
		{
			_moveContainer.SetActive(true);
		}
		else
		{
			_additionalMoveContainer.SetActive(true);
		}
	}

	/// <summary>
	/// Only sets the flag, so it must be called before SetScore or SetMove for them to pick the
	/// additional formatting and container.
	/// </summary>
	public void SetAdditionalMove()
	{
		_isAdditional = true;
	}
}
