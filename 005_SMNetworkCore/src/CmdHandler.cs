/*
 * Typed handler base that keeps the bound descriptor cast to T for subclasses.
 */
namespace SM_NetworkCore
{
    public class CmdHandler<T> : CmdHandlerBase where T : CmdDesc
    {
        protected T m_desc;

        public CmdHandler() { }

        internal override void SetDesc(CmdDesc desc)
        {
            base.SetDesc(desc);
            m_desc = (T) desc;
        }
    }
}
