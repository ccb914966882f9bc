using System;
using System.Collections.Generic;

namespace EcoLoginWizard
{
    /// <summary>
    /// 字下げの深さ付きの項目から作る木です。
    /// </summary>
    internal class LevelTree<T>
    {
        private LevelTree(T value)
        {
            Value = value;
            Children = new List<LevelTree<T>>();
        }

        public T Value { get; private set; }
        public List<LevelTree<T>> Children { get; private set; }

        /// <summary>
        /// 深さ 0 の項目を根の子とし、直前の項目より深い項目をその項目の子とする木を作ります。
        /// </summary>
        public static LevelTree<T> Create(IEnumerable<KeyValuePair<int, T>> items)
        {
            var root = new LevelTree<T>(default(T));
            // path[n] は深さ n - 1 の直近の項目（path[0] は根）です。
            var path = new List<LevelTree<T>>();
            path.Add(root);
            foreach (var item in items)
            {
                var level = Math.Min(Math.Max(item.Key, 0), path.Count - 1);
                var node = new LevelTree<T>(item.Value);
                path[level].Children.Add(node);
                path.RemoveRange(level + 1, path.Count - level - 1);
                path.Add(node);
            }
            return root;
        }
    }
}
