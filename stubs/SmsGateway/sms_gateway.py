"""Stand-in for the SMS gateway that JalveRen.SMS.SMSHelper posts to (the company's, not to be had here).

Takes SMSHelper's form fields (phoneno, message, functionid, frominfo, direct) on POST at any path, prints each message
it accepts, and answers "success" when a phone number and a message are present, an error text otherwise.
    python3 stubs/SmsGateway/sms_gateway.py [port]     (listens on 127.0.0.1, port 8025 unless given)
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


class Gateway(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        fields = {name: values[0] for name, values in parse_qs(body).items()}
        if fields.get("phoneno") and fields.get("message"):
            print("SMS to %s (function %s, from %s, direct %s): %s" % (fields["phoneno"], fields.get("functionid", ""),
                  fields.get("frominfo", ""), fields.get("direct", "0"), fields["message"]), flush=True)
            answer = "success"
        else:
            answer = "error: phoneno and message are required"
        data = answer.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8025), Gateway).serve_forever()
