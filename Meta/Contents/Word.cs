/*
 * Records one indexed word: how many times it was seen and the highest location weight among those
 * sightings, with Weight left for other code to set.
 */
namespace Meta.Contents
{
    /// <summary>
    /// 索引中的一个词: 出现次数、位置权重和计算出的权重
    /// </summary>
    public class Word
    {
        private string name;
        private int occurence;
        private int occurenceWeight;
        private double weight;

        public Word(string name, WordLocation location)
        {
            this.name = name;
            // The first sighting is counted here, so a new Word starts with Occurence 1.
            IncrementOccurence(location);
        }

        /// <summary>
        /// 词
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 出现次数
        /// </summary>
        public int Occurence
        {
            get { return occurence; }
        }

        /// <summary>
        /// 出现位置的最高权重: 标签和标题10, 作者6, 导言4, 正文2
        /// </summary>
        public int OccurenceWeight
        {
            get { return occurenceWeight; }
        }

        /// <summary>
        /// 权重
        /// </summary>
        public double Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public void IncrementOccurence(WordLocation location)
        {
            occurence++;
            // Only the maximum is kept: a word seen in the body (2) and then in the subject (10)
            // ends with Occurence 2 and OccurenceWeight 10.
            int w = location == WordLocation.Tag || location == WordLocation.Subject ? 10
                : location == WordLocation.Author ? 6 : location == WordLocation.Description ? 4 : 2;
            if (w > occurenceWeight)
                occurenceWeight = w;
        }
    }
}
