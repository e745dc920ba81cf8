using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalbeNix.Menus
{
    /// <summary>
    /// The manager's record of the shown and invisible menus and of the shown menus' tags. It runs
    /// each show or hide step until the menu's transition has ended, with input blocked meanwhile;
    /// the menu's callback lifts the block.
    /// </summary>
    public class MenuMemory
    {
        private readonly MenuManager _manager;
        private readonly List<Menu> _shown = new List<Menu>();
        private readonly List<Menu> _invisible = new List<Menu>();
        private readonly Dictionary<Menu, Coroutine> _steps = new Dictionary<Menu, Coroutine>();

        public MenuMemory(MenuManager manager)
        {
            _manager = manager;
        }

        public int Tags { get; private set; }

        /// <summary>
        /// The most recently shown menu that is still shown and loaded.
        /// </summary>
        public Menu LastShown => _shown.FindLast(menu => menu);

        public void AddInvisible(Menu menu) => _invisible.Add(menu);

        public void RemoveInvisible(Menu menu) => _invisible.Remove(menu);

        public List<Menu> GetAllInvisibleMenus() => _invisible;

        public bool IsMenuShown(Menu menu) => _shown.Contains(menu);

        public void AddTags(int tags) => Tags |= tags;

        public void Show(Menu menu, Action onShown)
        {
            menu.gameObject.SetActive(true);
            _shown.Add(menu);
            _manager.MenuWasEnabled(menu);
            Step(menu, onShown);
        }

        public void Hide(Menu menu, Action onHidden)
        {
            _shown.Remove(menu);
            Tags = _shown.Aggregate(0, (tags, shown) => tags | shown.Tags);
            Step(menu, () =>
            {
                _manager.MenuWasDisabled(menu);
                onHidden();
            });
        }

        /// <summary>
        /// A new step replaces the menu's running one, whose callback then never runs and whose
        /// input block passes to the new step.
        /// </summary>
        private void Step(Menu menu, Action onEnd)
        {
            if (_steps.TryGetValue(menu, out Coroutine running))
                _manager.StopCoroutine(running);
            else
                _manager.BlockInput(true);

            _steps[menu] = _manager.StartCoroutine(Stepping(menu, onEnd));
        }

        private IEnumerator Stepping(Menu menu, Action onEnd)
        {
            // The menu starts its transition right after asking for the step.
            yield return null;
            while (_manager.IsInTransition(menu))
                yield return null;

            _steps.Remove(menu);
            onEnd();
        }
    }
}
