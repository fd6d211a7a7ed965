// Stand-in for the Mopups package (not served by any registry here): the popup service and its stack.
// No screen here: a pushed popup is kept on the stack and gets its appearing methods, a popped one its
// disappearing methods; `animate` changes nothing, since no animation is drawn.
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Services;

public static class MopupService
{
    public static IPopupNavigation Instance { get; } = new PopupNavigation();
}

sealed class PopupNavigation : IPopupNavigation
{
    readonly List<PopupPage> stack = new();

    public IReadOnlyList<PopupPage> PopupStack
    {
        get { lock (stack) return stack.ToArray(); }
    }

    public async Task PushAsync(PopupPage page, bool animate = true)
    {
        ArgumentNullException.ThrowIfNull(page);
        lock (stack)
        {
            if (stack.Contains(page))
                throw new InvalidOperationException("The popup page is already on the popup stack.");
            stack.Add(page);
        }

        await page.ShowAsync();
    }

    public async Task PopAsync(bool animate = true)
    {
        PopupPage page;
        lock (stack)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("There is no popup on the popup stack to pop.");
            page = stack[^1];
            stack.RemoveAt(stack.Count - 1);
        }
        await page.HideAsync();
    }

    public async Task PopAllAsync(bool animate = true)
    {
        while (true)
        {
            PopupPage page;
            lock (stack)
            {
                if (stack.Count == 0)
                    return;
                page = stack[^1];
                stack.RemoveAt(stack.Count - 1);
            }
            await page.HideAsync();
        }
    }
}
