using System;

namespace ActivationKeyCode.Event
{
    /// <summary>
    /// Outcome of an online activation request, raised by ActivationFrm.
    /// </summary>
    public class SoftwareActivationEventArgs : EventArgs
    {
        public delegate void SoftwareActivationEventHandler(object sender, SoftwareActivationEventArgs e);

        private readonly bool m_bValid;

        public SoftwareActivationEventArgs(bool bValid)
        {
            m_bValid = bValid;
        }

        public bool BValid
        {
            get { return m_bValid; }
        }
    }
}
