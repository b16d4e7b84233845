using System;

namespace ActivationKeyCode.Event
{
    /// <summary>
    /// Outcome of a licence transfer attempt, raised by ActivationFrm.
    /// </summary>
    public class TransferActivationEventArgs : EventArgs
    {
        public delegate void TransferActivationEventHandler(object sender, TransferActivationEventArgs e);

        private readonly bool m_bTransferOk;

        public TransferActivationEventArgs(bool bTransferOk)
        {
            m_bTransferOk = bTransferOk;
        }

        public bool BTransferOk
        {
            get { return m_bTransferOk; }
        }
    }
}
