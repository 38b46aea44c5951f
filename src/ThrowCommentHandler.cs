using GarnoNo;
using TMPro;
using UnityEngine;

public class ThrowCommentHandler : MonoSingleton<ThrowCommentHandler>
{
	[SerializeField] private TextMeshProUGUI commentText;

	/// <summary>
	/// Shows the text, or the comment's own name when the text is empty.
	/// </summary>
	public void CommentThrow( ThrowComment comment, string text )
	{
		commentText.text = string.IsNullOrEmpty( text ) ? comment.ToString() : text;
	}
}
