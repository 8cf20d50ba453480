/*
 * Waits until pending dispatcher work at Render and then ApplicationIdle priority has run. It then
 * counts CompositionTarget.Rendering callbacks until frames have fired, and finally yields once at
 * Normal priority.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;
using Viewport = HelixToolkit.Wpf.HelixViewport3D;

namespace RalleTro
{
    public static class ViewPortRenderWaiter
    {
        public static async Task WaitAsync(Dispatcher dispatcher, int frames = 3, int timeoutMs = 10000)
        {
            // 1) dispatcher가 놀기 전까지 대기(큐 소진)
            await dispatcher.InvokeAsync(() => { }, DispatcherPriority.Render);
            await dispatcher.InvokeAsync(() => { }, DispatcherPriority.ApplicationIdle);

            // 2) 프레임 렌더를 frames회 센다(시간 초과 검사 포함)
            var tcs = new TaskCompletionSource<object>();
            int ok = 0;
            var sw = Stopwatch.StartNew();

            // Assigned null first so the lambda can refer to itself when it unsubscribes.
            EventHandler h = null;
            h = (s, e) => {
                // The handler detaches before completing the task. With frames at 1 or less, the
                // first callback ends the wait. The timeout is checked only inside a callback.
                if (++ok >= frames) {
                    CompositionTarget.Rendering -= h;
                    tcs.TrySetResult(null);
                }
                else if (timeoutMs > 0 && sw.ElapsedMilliseconds > timeoutMs) {
                    CompositionTarget.Rendering -= h;
                    tcs.TrySetException(new TimeoutException());
                }
            };
            CompositionTarget.Rendering += h;

            await tcs.Task;

            // 3) 화면에 실제 그릴 여유(Normal) 한 번 더
            await dispatcher.InvokeAsync(() => { }, DispatcherPriority.Normal);
        }
    }
}
