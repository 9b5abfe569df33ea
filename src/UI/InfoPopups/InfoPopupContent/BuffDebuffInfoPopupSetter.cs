namespace UI.InfoPopups.InfoPopupContent
{
	/// <summary>
	/// The info popup content of a buff icon: the buff's name, and its description with the numbers of
	/// the instance on the character.
	/// </summary>
	public class BuffDebuffInfoPopupSetter : InfoPopupBaseContentSetter
	{
		private Buff.Instance m_buffInstance;

		public Buff.Instance BuffInstance
		{
			get { return m_buffInstance; }
			set
			{
				m_buffInstance = value;
				TitleString = value.m_pBuff.m_sName.Text;
				ContentString = value.m_pBuff.m_sDesc.GetStringWithFormat(value.GetMadLib());
			}
		}
	}
}
