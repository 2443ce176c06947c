using System.Web;

namespace Meta.Contents {
}
