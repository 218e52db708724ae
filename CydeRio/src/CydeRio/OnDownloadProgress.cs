/*
 * Callback that reports download progress as an integer percent value.
 */
using UnityEngine;

namespace CydeRio
{
    public delegate void OnDownloadProgress(int percent);
}
