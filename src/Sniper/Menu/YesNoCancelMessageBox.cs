/*
 * Modal message box that queues its messages and shows them one at a time. Each entry holds a
 * header, a body, a button layout and optional positive and negative callbacks. ShowNext shows the
 * next queued entry only when none is showing. Close shows the next one after a close is accepted.
 * The button handlers run their callback before closing. So a callback that calls Show has its box
 * queued and shown right after the current one closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu
{
    public class YesNoCancelMessageBox : BaseMessageBox
    {
        /// <summary>
        /// The numeric value is the index of the active object in _formatObjects: Ok 0, YesNo 1,
        /// YesNoCancel 2.
        /// </summary>
        public enum MessageBoxFormat
        {
            Ok = 0,
            YesNo,
            YesNoCancel
        }

        [SerializeField]
        private Text _header;
        [SerializeField]
        private Text _message;
        [SerializeField]
        private GameObject[] _formatObjects;

        private Action _positiveAction;
        private Action _negativeAction;

        private class MessageBoxData
        {
            public MessageBoxData(string header, string message, MessageBoxFormat format, Action positive = null, Action negative = null)
            {
                Header = header;
                Message = message;
                Format = format;
                PositiveAction = positive;
                NegativeAction = negative;
            }

            public string Header { get; private set; }
            public string Message { get; private set; }
            public MessageBoxFormat Format { get; private set; }
            public Action PositiveAction { get; private set; }
            public Action NegativeAction { get; private set; }
        }

        private bool isShowing = false;
        private Queue<MessageBoxData> _queue = new Queue<MessageBoxData>();

        /// <summary>
        /// Expects an object[] with a header string, a message string and a MessageBoxFormat, then
        /// optional positive and negative Actions at indexes 3 and 4. A null data throws, and wrong
        /// element types fail in the casts. Missing or null callbacks become null.
        /// </summary>
        public override void Show(object data = null)
        {
            if (data == null)
            {
                throw new ArgumentNullException("Argument cannot be null. Must be at least: object[3]: [0] string header, [1] string message, [2] Format format");
            }

            object[] argsArray = (object[])data;

            string header = (string)argsArray[0];
            string message = (string)argsArray[1];
            MessageBoxFormat format = (MessageBoxFormat)argsArray[2];

            Action onPositiveButton = null;
            if (argsArray.Length >= 4 && argsArray[3] != null)
            {
                onPositiveButton = (Action)argsArray[3];
            }

            Action onNegativeButton = null;
            if (argsArray.Length >= 5 && argsArray[4] != null)
            {
                onNegativeButton = (Action)argsArray[4];
            }

            Show(header, message, format, onPositiveButton, onNegativeButton);
        }

        /// <summary>
        /// When Closeable is false the call does nothing, so the box stays up and the queue does
        /// not advance.
        /// </summary>
        public override void Close()
        {
            if (Closeable)
            {
                base.Close();

                isShowing = false;
                ShowNext();
            }
        }

        /// <summary>
        /// Always enqueues first, so a call made while a box is showing waits its turn instead of
        /// replacing it.
        /// </summary>
        public void Show(string header, string message, MessageBoxFormat format, Action onPositiveButton = null, Action onNegativeButton = null)
        {
            _queue.Enqueue(new MessageBoxData(header, message, format, onPositiveButton, onNegativeButton));
            ShowNext();
        }

        private void ShowNext()
        {
            if (isShowing)
            {
                return;
            }

            MessageBoxData data;

            // An empty queue throws InvalidOperationException from Dequeue, which is caught here
            // to mean there is nothing to show.
            try
            {
                data = _queue.Dequeue();
            }
            catch (InvalidOperationException)
            {
                return;
            }


            _header.text = data.Header;
            _message.text = data.Message;
            _positiveAction = data.PositiveAction;
            _negativeAction = data.NegativeAction;

            for (int i = 0; i < _formatObjects.Length; i++)
            {
                _formatObjects[i].SetActive(i == (int)data.Format);
            }

            isShowing = true;
            // Calls BaseMessageBox.Show directly, not this class's override, so the null argument
            // does not throw.
            base.Show(null);
        }

        /// <summary>
        /// Closeable is forced on so the button always closes the box. The callback runs before
        /// Close, while isShowing is still true.
        /// </summary>
        public void OnPositive()
        {
            Closeable = true;

            if (_positiveAction != null)
            {
                _positiveAction();
            }
            Close();
        }

        public void OnNegative()
        {
            Closeable = true;

            if (_negativeAction != null)
            {
                _negativeAction();
            }
            Close();
        }
    }

}
