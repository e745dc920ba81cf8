namespace DOTweenAnimations
{
	/// <summary>
	/// How a SequencePart joins its DOSequence.
	/// </summary>
	public enum AddMethod { Default, Interval, Callback }
}
