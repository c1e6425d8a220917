/*
 * Records the outcome of checking links between groups as four pass/fail flags. Each flag starts
 * true, meaning passed, and changes only through its setter. HasError turns true as soon as any
 * flag is false, and GetSingleErrorMessage reports only the first broken rule, in a fixed order.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// リンク結果検証結果
    /// </summary>
    public class LinkValidationResult
    {
        /// <summary>
        /// リンクは1対1もしくは1対多のどちらか一方と
        /// </summary>
        public bool IsSingleRelation
        {
            get { return this.isSingleRelation; }
            set { this.isSingleRelation = value; }
        }

        /// <summary>
        /// 1対1は1つだけとした
        /// </summary>
        public bool IsSingleOneToOne
        {
            get { return this.isSingleOneToOne; }
            set { this.isSingleOneToOne = value; }
        }

        /// <summary>
        /// 複数回の根は不正とした
        /// </summary>
        public bool IsValidRoot
        {
            get { return this.isValidRoot; }
            set { this.isValidRoot = value; }
        }

        /// <summary>
        /// 他のツリーからの1対多は1つだけとした
        /// </summary>
        public bool IsSingleOneToMany
        {
            get { return this.isSingleOneToMany; }
            set { this.isSingleOneToMany = value; }
        }

        /// <summary>
        /// バリデーション結果に，なんらかのエラーがあり場合に取得できる。
        /// </summary>
        public bool HasError
        {
            get
            {
                // True when at least one of the four flags is false. A fresh object, with all four
                // still true, has no error.
                return
                    !this.isSingleRelation ||
                    !this.isSingleOneToOne ||
                    !this.isValidRoot ||
                    !this.isSingleOneToMany;
            }
        }

        /// <summary>
        /// バリデーション結果に対応したメッセージを取得する。
        /// </summary>
        /// <returns>バリデーション結果に対応したメッセージ</returns>
        public string GetSingleErrorMessage()
        {
            // The checks run in this order and return at the first failure. For example, with both
            // isSingleRelation and isValidRoot false, only "linked 1:1 and 1:Many" is returned.
            if (!this.isSingleRelation)//単一の親グループとの1対1の関係ではない場合
            {
                return "linked 1:1 and 1:Many";
            }

            if (!this.isSingleOneToOne)//1対1が2回行われている場合
            {
                return "linked several times in 1:1";
            }

            if (!this.isValidRoot)//複数回の根（TreeRoot）を指定している場合
            {
                return "set to plural times tree root";
            }

            if (!this.isSingleOneToMany)//他のグループ1が同じ子グループGroup(n-2)に対して1対多の関係を持っている場合
            {
                return "other tree linked one to many.";
            }

            // Null means no rule failed, which matches HasError being false.
            return null;
        }

        /// <summary>
        /// Initialized to true so that a result no setter has touched counts as valid.
        /// </summary>
        private bool isSingleRelation = true;
        private bool isSingleOneToOne = true;
        private bool isValidRoot = true;
        private bool isSingleOneToMany = true;
    }
}
