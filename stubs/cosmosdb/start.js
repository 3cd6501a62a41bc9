// Stand-in for the Azure DocumentDB account: @vercel/cosmosdb-server on https://localhost:8081/
// with its own certificate, an answer to the SDK's query-plan request, and the sample data.
const { execFileSync } = require("child_process");
const fs = require("fs");
const https = require("https");
const path = require("path");
const { createHttpsServer } = require("@vercel/cosmosdb-server");

const dir = path.join(__dirname, "cert");
const certFile = path.join(dir, "cert.pem");
const keyFile = path.join(dir, "key.pem");
const bundleFile = path.join(dir, "ca-bundle.crt");
if (!fs.existsSync(certFile) || !fs.existsSync(keyFile)) {
  fs.mkdirSync(dir, { recursive: true });
  execFileSync("openssl", ["req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
    "-keyout", keyFile, "-out", certFile, "-subj", "/CN=localhost",
    "-addext", "subjectAltName=DNS:localhost,IP:127.0.0.1"], { stdio: "ignore" });
}
const cert = fs.readFileSync(certFile);
fs.writeFileSync(bundleFile, Buffer.concat([fs.readFileSync("/etc/ssl/certs/ca-certificates.crt"), Buffer.from("\n"), cert]));

// The .NET SDK asks the gateway how to run each query; the answer: all on the server, one range.
const queryPlan = JSON.stringify({
  partitionedQueryExecutionInfoVersion: 2,
  queryInfo: {
    distinctType: "None", top: null, offset: null, limit: null, orderBy: [], orderByExpressions: [],
    groupByExpressions: [], groupByAliases: [], aggregates: [], groupByAliasToAggregateType: {},
    rewrittenQuery: "", hasSelectValue: false
  },
  queryRanges: [{ min: "", max: "FF", isMinInclusive: true, isMaxInclusive: false }]
});

const server = createHttpsServer({ cert, key: fs.readFileSync(keyFile) });
const [handle] = server.listeners("request");
server.removeAllListeners("request");
server.on("request", (req, res) => {
  if ((req.headers["x-ms-cosmos-is-query-plan-request"] || "").toLowerCase() !== "true") return handle(req, res);
  req.resume();
  res.writeHead(200, { "content-type": "application/json" });
  res.end(queryPlan);
});

const post = (url, body) => new Promise((resolve, reject) => {
  const req = https.request({ host: "127.0.0.1", port: 8081, path: url, method: "POST", ca: cert,
    headers: { "content-type": "application/json" } }, res => {
    res.resume();
    res.on("end", () => (res.statusCode === 201 ? resolve() : reject(new Error(`${url}: ${res.statusCode}`))));
  });
  req.on("error", reject);
  req.end(JSON.stringify(body));
});

server.listen(8081, "127.0.0.1", async () => {
  const pois = JSON.parse(fs.readFileSync(path.join(__dirname, "pois.json"), "utf8"));
  await post("/dbs", { id: "jalsavexdb" });
  await post("/dbs/jalsavexdb/colls", { id: "pois" });
  for (const poi of pois) await post("/dbs/jalsavexdb/colls/pois/docs", poi);
  console.log(`cosmosdb stand-in ready on https://localhost:8081/ (jalsavexdb/pois, ${pois.length} documents; SSL_CERT_FILE=${bundleFile})`);
});
